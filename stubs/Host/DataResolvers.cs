// Stand-in for the suite service's data resolvers, which store profiles and settings: these keep
// in memory what they are given and give back copies of it. Every one has Id 0, the generic
// resolver that a configurator falls back to.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Common.Internal;
using Common.MappingsLib;
using Common.PixartSensorCalibrationDataLib;
using Common.ProfileLib;
using Contract.Common;
using Contract.MappingsLib;
using Contract.MappingStateLib;
using Contract.SensorCalibrationLib;

namespace Host
{
    internal static class Copy
    {
        private static readonly MethodInfo CloneMethod =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        public static T Of<T>(T item) where T : class => (T)CloneMethod.Invoke(item, null);

        public static object Get(object item, string property) => item.GetType().GetProperty(property)?.GetValue(item);

        public static void Set(object item, string property, object value) => item.GetType().GetProperty(property)?.SetValue(item, value);
    }

    /// <summary>Profiles per product; one of them is the active profile of that product.</summary>
    public class ProfileStore : IDataProfileResolver
    {
        private readonly Dictionary<uint, List<Profile>> _profiles = new Dictionary<uint, List<Profile>>();
        private readonly Dictionary<uint, Guid> _active = new Dictionary<uint, Guid>();

        public int Id => 0;

        private List<Profile> Of(Device device)
        {
            if (!_profiles.TryGetValue(device.Product_ID, out var list))
                _profiles[device.Product_ID] = list = new List<Profile>();
            return list;
        }

        private Profile Find(Guid id) => _profiles.Values.SelectMany(l => l).FirstOrDefault(p => p.ProfileId == id);

        private static Profile Give(Profile stored, Device device)
        {
            Profile copy = Copy.Of(stored);
            copy.Device = device ?? stored.Device;
            return copy;
        }

        /// <summary>The active profile of a device, or null where it has none.</summary>
        public Profile Active(Device device) =>
            device != null && _active.TryGetValue(device.Product_ID, out Guid id) ? Give(Find(id), device) : null;

        public bool Add(ref Profile item)
        {
            if (item?.Device == null)
                return false;

            List<Profile> list = Of(item.Device);
            Profile stored = Copy.Of(item);
            if (stored.ProfileId == Guid.Empty)
                stored.ProfileId = Guid.NewGuid();
            if (string.IsNullOrEmpty(stored.Name))
                stored.Name = $"Profile {list.Count + 1}";
            list.Add(stored);
            if (!_active.ContainsKey(item.Device.Product_ID))
                _active[item.Device.Product_ID] = stored.ProfileId;

            item = Give(stored, item.Device);
            return true;
        }

        public bool Import(ref Profile item) => Add(ref item);

        public bool Delete(Profile item)
        {
            Profile stored = Find(item.ProfileId);
            if (stored == null)
                return false;

            Of(stored.Device).Remove(stored);
            if (_active.TryGetValue(stored.Device.Product_ID, out Guid id) && id == stored.ProfileId)
                _active.Remove(stored.Device.Product_ID);
            return true;
        }

        /// <summary>The profile with the item's id, else the active profile of its device.</summary>
        public bool Get(ref Profile item)
        {
            Profile stored = item.ProfileId != Guid.Empty ? Find(item.ProfileId) : null;
            Profile found = stored != null ? Give(stored, item.Device) : Active(item.Device);
            if (found == null)
                return false;

            item = found;
            return true;
        }

        /// <summary>Makes the profile the active one of its device.</summary>
        public bool Set(Profile item)
        {
            Profile stored = Find(item.ProfileId);
            if (stored == null)
                return false;

            _active[stored.Device.Product_ID] = stored.ProfileId;
            return true;
        }

        public bool Count(Device device, ref int count)
        {
            count = Of(device).Count;
            return true;
        }

        public bool GetAt(int index, ref Profile item)
        {
            List<Profile> list = Of(item.Device);
            if (index < 0 || index >= list.Count)
                return false;

            item = Give(list[index], item.Device);
            return true;
        }

        public bool Rename(Profile item)
        {
            Profile stored = Find(item.ProfileId);
            if (stored == null || string.IsNullOrEmpty(item.Name))
                return false;

            stored.Name = item.Name;
            return true;
        }

        public bool Duplicate(ref Profile item)
        {
            Profile stored = Find(item.ProfileId);
            if (stored == null)
                return false;

            Profile copy = Copy.Of(stored);
            copy.ProfileId = Guid.NewGuid();
            copy.Name = $"{stored.Name} copy";
            Of(stored.Device).Add(copy);

            item = Give(copy, item.Device);
            return true;
        }
    }

    /// <summary>One setting per profile; an item without a profile stands for the active profile
    /// of its device.</summary>
    public class ProfileSettings<T> : IDataFeatureResolver<T> where T : class
    {
        private readonly ProfileStore _profiles;
        private readonly Dictionary<Guid, T> _settings = new Dictionary<Guid, T>();

        public ProfileSettings(ProfileStore profiles) => _profiles = profiles;

        public int Id => 0;

        private Profile ProfileOf(T item) => (Profile)Copy.Get(item, "Profile") ?? _profiles.Active((Device)Copy.Get(item, "Device"));

        private bool Store(T item, bool add)
        {
            Profile profile = ProfileOf(item);
            if (profile == null || (add && _settings.ContainsKey(profile.ProfileId)))
                return false;

            T stored = Copy.Of(item);
            Copy.Set(stored, "Profile", profile);
            Copy.Set(stored, "Device", (Device)Copy.Get(item, "Device") ?? profile.Device);
            _settings[profile.ProfileId] = stored;
            return true;
        }

        public bool Add(ref T item) => Store(item, true);

        public bool Set(T item) => Store(item, false);

        public bool Delete(T item)
        {
            Profile profile = ProfileOf(item);
            return profile != null && _settings.Remove(profile.ProfileId);
        }

        public bool Get(ref T item)
        {
            Profile profile = ProfileOf(item);
            if (profile == null || !_settings.TryGetValue(profile.ProfileId, out T stored))
                return false;

            T copy = Copy.Of(stored);
            Copy.Set(copy, "Profile", profile);
            Copy.Set(copy, "Device", (Device)Copy.Get(item, "Device") ?? profile.Device ?? (Device)Copy.Get(stored, "Device"));
            item = copy;
            return true;
        }
    }

    public class MappingsData : ProfileSettings<Mappings>, IDataMappingsResolver
    {
        public readonly Dictionary<uint, int> MappingStates = new Dictionary<uint, int>();

        public MappingsData(ProfileStore profiles) : base(profiles) { }

        public bool Set(MappingState item)
        {
            MappingStates[item.Device.Product_ID] = item.State;
            return true;
        }
    }

    /// <summary>One setting per product.</summary>
    public class DeviceSettings<T> : IDataFeatureResolver<T> where T : class
    {
        private readonly Dictionary<uint, T> _settings = new Dictionary<uint, T>();

        public int Id => 0;

        private static uint Key(T item) => ((Device)Copy.Get(item, "Device")).Product_ID;

        public bool Add(ref T item)
        {
            if (_settings.ContainsKey(Key(item)))
                return false;
            _settings[Key(item)] = Copy.Of(item);
            return true;
        }

        public bool Set(T item)
        {
            _settings[Key(item)] = Copy.Of(item);
            return true;
        }

        public bool Delete(T item) => _settings.Remove(Key(item));

        public bool Get(ref T item)
        {
            if (!_settings.TryGetValue(Key(item), out T stored))
                return false;

            T copy = Copy.Of(stored);
            Copy.Set(copy, "Device", Copy.Get(item, "Device"));
            item = copy;
            return true;
        }
    }

    /// <summary>Surfaces, calibration settings and custom calibration data per product.</summary>
    public class SensorCalibrationData : IDataSensorCalibrationResolver_Pixart<PixartCalibrationData, PixartCalibration>
    {
        private readonly Dictionary<uint, SensorCalibration> _calibrations = new Dictionary<uint, SensorCalibration>();
        private readonly Dictionary<uint, List<PixartCalibrationData>> _data = new Dictionary<uint, List<PixartCalibrationData>>();

        public int Id => 0;

        private SensorCalibration Of(Device device)
        {
            if (!_calibrations.TryGetValue(device.Product_ID, out var calibration))
                _calibrations[device.Product_ID] = calibration = new SensorCalibration { Device = device };
            return calibration;
        }

        private List<PixartCalibrationData> DataOf(Device device)
        {
            if (!_data.TryGetValue(device.Product_ID, out var data))
                _data[device.Product_ID] = data = new List<PixartCalibrationData>();
            return data;
        }

        public bool AddSurface(Device device, ref Surface surface)
        {
            Surface stored = Copy.Of(surface);
            if (stored.Id == Guid.Empty)
                stored.Id = Guid.NewGuid();
            Of(device).Surfaces.Add(stored);
            surface = Copy.Of(stored);
            return true;
        }

        public bool DeleteSurface(Device device, Guid guid)
        {
            SensorCalibration calibration = Of(device);
            if (calibration.Surfaces.RemoveAll(s => s.Id == guid) == 0)
                return false;

            DataOf(device).RemoveAll(d => d.Id == guid);
            if (calibration.ActiveSurfaceGuid == guid)
                calibration.ActiveSurfaceGuid = Guid.Empty;
            return true;
        }

        public bool RenameSurface(Device device, Surface surface)
        {
            Surface stored = Of(device).Surfaces.Find(s => s.Id == surface.Id);
            if (stored == null)
                return false;

            stored.Name = surface.Name;
            return true;
        }

        public bool GetSurface(Device device, ref Surface surface)
        {
            Guid id = surface.Id;
            Surface stored = Of(device).Surfaces.Find(s => s.Id == id);
            if (stored == null)
                return false;

            surface = Copy.Of(stored);
            return true;
        }

        /// <summary>The surface being calibrated becomes the active one.</summary>
        public bool StartCalibration(Device device, SurfaceID surface, Guid guid)
        {
            SensorCalibration calibration = Of(device);
            if (!calibration.Surfaces.Exists(s => s.Id == guid))
                return false;

            calibration.ActiveSurfaceGuid = guid;
            return true;
        }

        public bool StopCalibration(Device device) => true;

        /// <summary>Keeps a surface's measured data and marks the surface calibrated.</summary>
        public bool SetSensorCalibration(Device device, uint liftOff, PixartCalibrationData data)
        {
            Surface surface = data == null ? null : Of(device).Surfaces.Find(s => s.Id == data.Id);
            if (surface == null)
                return false;

            DataOf(device).RemoveAll(d => d.Id == data.Id);
            DataOf(device).Add(data);
            surface.IsCalibrated = true;
            Of(device).LiftOff = liftOff;
            return true;
        }

        public bool GetCalibrationData(ref PixartCalibration item)
        {
            item = new PixartCalibration { Device = item.Device, CustomCalibrationData = DataOf(item.Device).ToList() };
            return true;
        }

        public bool SetCalibrationData(PixartCalibration item)
        {
            _data[item.Device.Product_ID] = item.CustomCalibrationData.ToList();
            return true;
        }

        public bool Add(ref SensorCalibration item)
        {
            if (_calibrations.ContainsKey(item.Device.Product_ID))
                return false;
            return Set(item);
        }

        public bool Delete(SensorCalibration item) => _calibrations.Remove(item.Device.Product_ID);

        public bool Get(ref SensorCalibration item)
        {
            SensorCalibration copy = Copy.Of(Of(item.Device));
            copy.Device = item.Device;
            copy.Surfaces = copy.Surfaces.Select(Copy.Of).ToList();
            item = copy;
            return true;
        }

        public bool Set(SensorCalibration item)
        {
            SensorCalibration stored = Copy.Of(item);
            stored.Surfaces = item.Surfaces.Select(Copy.Of).ToList();
            _calibrations[item.Device.Product_ID] = stored;
            return true;
        }
    }
}
