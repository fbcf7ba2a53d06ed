namespace Tobii.Oem.Gaming.GameHub.Domain.Prerequisites
{
    public enum PrerequisiteStatus
    {
        Ok,
        VJoyNotInstalled,
        // The game page reads the missing driver under this name.
        MissingPrerequisites = VJoyNotInstalled
    }
}
