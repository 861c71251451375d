// Stand-in for the desktop app's service clients (Ixtelin.Synapse3.Common): each keeps in memory, shared by
// all its instances, what it is given, and gives it back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Contract.Common;
using Contract.DefaultMappingsLib;
using Contract.LightingEffectsLib;
using Contract.MacroLib;
using Contract.MappingsLib;
using Contract.SensorCalibrationLib;
using Contract.SwapMouseButtonsLib;

namespace Ixtelin.Synapse3.Common
{
    /// <summary>Events the service sends to the desktop app.</summary>
    public class DeviceEventsClient
    {
        private static readonly DeviceEventsClient instance = new DeviceEventsClient();

        public static DeviceEventsClient getInstance()
        {
            return instance;
        }

        public event Action<CalibrationStatus> OnCalibrationStatusChanged;

        /// <summary>The active profile of a device changed.</summary>
        public event Action<Profile> OnProfileChanged;

        /// <summary>A device's on-board memory was reset.</summary>
        public event Action<Device> OnEventResetOnboardMemChanged;
    }

    public class ProfileControllerClient
    {
        private static readonly List<Profile> profiles = new List<Profile>();

        public List<Profile> GetByDeviceHandle(long handle)
        {
            lock (profiles)
                return profiles.Where(p => p.Device != null && p.Device.Handle == handle).ToList();
        }
    }

    public class MappingClient
    {
        private static readonly Dictionary<Guid, Mappings> mappings = new Dictionary<Guid, Mappings>();

        /// <summary>The profile's mappings; a profile without any has an empty list.</summary>
        public Mappings Get(Profile profile)
        {
            lock (mappings)
                return mappings.TryGetValue(profile.ProfileId, out Mappings item) ? item : new Mappings { Profile = profile, Device = profile.Device };
        }
    }

    public class DefaultMappingClient
    {
        private static readonly Dictionary<long, DefaultMappings> defaults = new Dictionary<long, DefaultMappings>();

        /// <summary>The device's default mappings; a device without any has an empty list.</summary>
        public Task<DefaultMappings> GetAsync(Device device)
        {
            lock (defaults)
                return Task.FromResult(defaults.TryGetValue(device.Handle, out DefaultMappings item) ? item : new DefaultMappings { Device = device });
        }
    }

    public class MacroClient
    {
        private static readonly List<Macro> macros = new List<Macro>();

        public List<Macro> GetAllNameAndIdOnly()
        {
            lock (macros)
                return macros.Select(p => new Macro { Guid = p.Guid, Name = p.Name }).ToList();
        }
    }

    public class LightingEffectsClient
    {
        private static readonly List<LightingEffects> lightPacks = new List<LightingEffects>();

        public List<LightingEffects> LoadLightPacsSync()
        {
            lock (lightPacks)
                return lightPacks.ToList();
        }
    }

    public class SwapMouseButtonsClient : IDisposable
    {
        private static readonly Dictionary<long, SwapMouseButtons> settings = new Dictionary<long, SwapMouseButtons>();

        /// <summary>The device's button orientation; right-handed until it is changed.</summary>
        public SwapMouseButtons GetByDeviceHandle(long handle)
        {
            lock (settings)
            {
                if (!settings.TryGetValue(handle, out SwapMouseButtons item))
                    settings[handle] = item = new SwapMouseButtons { RightHandedMouse = true };
                return item;
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>The device's surfaces, active surface, state and lift-off, and the surface being calibrated.</summary>
    public class SensorCalibrationClient : IDisposable
    {
        private static readonly Dictionary<long, SensorCalibration> calibrations = new Dictionary<long, SensorCalibration>();
        private static readonly Dictionary<long, Surface> calibrating = new Dictionary<long, Surface>();

        public SensorCalibration GetByDeviceHandleSync(long handle)
        {
            lock (calibrations)
            {
                if (!calibrations.TryGetValue(handle, out SensorCalibration item))
                    calibrations[handle] = item = new SensorCalibration { Device = new Device { Handle = handle } };
                return item;
            }
        }

        public bool Set(SensorCalibration item)
        {
            lock (calibrations)
                calibrations[item.Device.Handle] = item;
            return true;
        }

        public bool AddSurface(long handle, ref Surface surface)
        {
            Guid id = surface.Id;
            SensorCalibration item = GetByDeviceHandleSync(handle);
            lock (calibrations)
            {
                if (item.Surfaces.Exists(p => p.Id == id))
                    return false;
                item.Surfaces.Add(surface);
            }
            return true;
        }

        public bool Delete(long handle, Guid surfaceId)
        {
            SensorCalibration item = GetByDeviceHandleSync(handle);
            lock (calibrations)
                return item.Surfaces.RemoveAll(p => p.Id == surfaceId) > 0;
        }

        public bool StartCalibration(long handle, Surface surface)
        {
            lock (calibrating)
                calibrating[handle] = surface;
            return true;
        }

        public bool StopCalibration(long handle)
        {
            lock (calibrating)
                return calibrating.Remove(handle);
        }

        public void Dispose()
        {
        }
    }

    public class OnBoardMemClient
    {
    }

    public class KeyboardKeysClient
    {
    }
}
