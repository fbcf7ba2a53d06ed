namespace Tobii.Oem.Gaming.GameHub.Domain.Prerequisites
{
    public enum PrerequisiteStatus
    {
        Ok,
        VJoyNotInstalled,
        MissingPrerequisites
    }
}
