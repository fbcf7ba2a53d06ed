/*
 * Persists a single TrackerCapability value to one JSON file, stamped with the app version under
 * "$version" on save. It returns TrackerCapability.None when there is no file or no usable
 * content.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Tobii.GameHub.Next.App.Serialization;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Core.ServiceInterfaces;
using Tobii.GameHub.Next.Infrastructure.FileSystem;

namespace Tobii.GameHub.Next.App.Services
{
    public class LastTrackerCapabilityService : ILastTrackerCapabilityService
    {
        private readonly IFileAccessor _fileAccessor;
        private readonly Version _appVersion;
        private readonly Formatting _formatting;

        public LastTrackerCapabilityService(IFileAccessor fileAccessor, Version appVersion, Formatting formatting)
        {
            _fileAccessor = fileAccessor;
            _appVersion = appVersion;
            _formatting = formatting;
        }

        public async Task<TrackerCapability> LoadAsync()
        {
            var trackerCapabilityFile = _fileAccessor.GetFile();

            if (trackerCapabilityFile != null)
            {
                // Content that parses to something other than an object, or an object without
                // "$version", is treated as absent and yields None. Only the key's presence is
                // checked, not its value, and text that is not valid JSON makes JToken.Parse throw
                // to the caller.
                var jObject = JToken.Parse(await trackerCapabilityFile.ReadAllTextAsync(Encoding.UTF8)) as JObject;

                if (jObject != null && jObject.ContainsKey("$version"))
                {
                    return jObject.ToObject<TrackerCapability>(JsonSerializer.CreateDefault(ContractResolver.SerializerSettings));
                }
            }

            return TrackerCapability.None;
        }

        public Task SaveAsync(TrackerCapability trackerCapability)
        {
            var jObject = JObject.FromObject(trackerCapability, JsonSerializer.CreateDefault(ContractResolver.SerializerSettings));

            jObject["$version"] = _appVersion.ToString();

            // The formatting comes from the constructor, unlike the game settings files, which
            // SerializeToJson always indents.
            var jsonString = jObject.ToString(_formatting);

            return _fileAccessor.WriteAllTextAsync(jsonString, Encoding.UTF8);
        }
    }
}
