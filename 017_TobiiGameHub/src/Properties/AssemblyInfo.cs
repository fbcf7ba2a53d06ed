using System.Runtime.InteropServices;

// EntryPoint.Main names the show event and the single-instance mutex after this GUID, so the attribute must be there.
[assembly: Guid("0cb9656c-c2fc-4ce0-bbc2-ba3718325ebc")]
