/*
 * Builds a SimpleInjector container around one simulated mouse and then runs text command lines
 * against it. The constructor registers shared host objects and feature resolvers, lets each
 * package register its own services, verifies the container and takes the first BaseConfigurator.
 * Execute routes each line. "state" goes to Module1.Describe. "host" goes to Raise, which adds or
 * removes the mouse and fires callbacks and events. Any other line is a feature command that Do
 * wraps in a Command<T> and hands to the configurator. Item and Parse fill a new feature object
 * from Name=Value words by reflection, and Format prints objects back the same way. Journal is
 * shared by everything: Execute clears it before each line and appends its entries after the
 * result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Common;
using Common.ChromaSDKLib;
using Common.Configurator;
using Common.DeviceCallbacks;
using Common.DeviceDetection;
using Common.Feature.ModeLib;
using Common.FirmwareCheckLib;
using Common.Internal;
using Common.LightingLib;
using Common.MacroLib;
using Common.MappingsLib;
using Common.PixartSensorCalibrationDataLib;
using Common.ProfileLib;
using Common.SensorCalibrationLib;
using Configurator.DeathAdderElite;
using Contract.ChromaSDKLib;
using Contract.Common;
using Contract.DefaultMappingsLib;
using Contract.DPILib;
using Contract.DPILimitsLib;
using Contract.DPIStagesLib;
using Contract.Feature.Mode;
using Contract.LedBrightnessLib;
using Contract.LightingEffectsLib;
using Contract.LedPowerSettingsLib;
using Contract.LedPowerStateLib;
using Contract.MappingsLib;
using Contract.MappingStateLib;
using Contract.PollingRateLib;
using Contract.SensorCalibrationLib;
using Contract.System.LightingLib;
using Contract.UISettingsLib;
using Host;
using Resolver;
using SimpleInjector;
using SimpleInjector.Packaging;

namespace HostExample
{
    /// <summary>
    /// Does the service's part: composes the packages with the host stand-ins around one connected
    /// mouse, sends the configurator the commands it is given and raises what the suite or the
    /// mouse would raise.
    /// </summary>
    public class HostExample
    {
        /// <summary>
        /// Static, so it is shared by every HostExample; each NewMouse takes the next value, so a
        /// re-plugged mouse gets handle 2 after the first mouse's 1.
        /// </summary>
        private static long s_lastHandle;

        public readonly Container Container = new Container();
        public readonly Journal Journal = new Journal();
        public readonly TextLogger Logger = new TextLogger();
        public readonly ConnectedDevices Devices = new ConnectedDevices();
        public readonly DeviceDetection Detection = new DeviceDetection();
        public readonly FeatureModeEvents FeatureModes = new FeatureModeEvents();
        public readonly MappingsChecker Checker = new MappingsChecker();
        /// <summary>
        /// Assigned in the constructor because it needs Journal, so its entries appear in the
        /// output of the line that caused them.
        /// </summary>
        public readonly DeviceCallbacks Callbacks;
        public readonly MappingCallbackManager MappingCallbacks;
        public readonly ProfileStore Profiles = new ProfileStore();
        public readonly BaseConfigurator Configurator;
        /// <summary>
        /// Raise replaces this on plug; commands and host events always target whatever it
        /// currently holds.
        /// </summary>
        public Device Mouse;

        /// <summary>
        /// Command looks up feature names here, and Describe uses these types' _id fields to name
        /// the configurator's features.
        /// </summary>
        public static readonly Type[] Features =
        {
            typeof(FeatureMode), typeof(Profile), typeof(DPI), typeof(DPILimits), typeof(DPIStages), typeof(PollingRate),
            typeof(LedBrightness), typeof(LedPowerState), typeof(LedPowerSettings), typeof(UISettings),
            typeof(DefaultMappings), typeof(Mappings), typeof(MappingState), typeof(SensorCalibration)
        };

        public HostExample()
        {
            Callbacks = new DeviceCallbacks(Journal);
            MappingCallbacks = new MappingCallbackManager(Journal);
            // The mouse is in Devices before anything is registered or resolved, so services built
            // during Verify already see one connected device.
            Mouse = NewMouse();
            Devices.Add(Mouse);

            Container c = Container;
            // Instances registered this way are returned as-is, so the test can raise events on
            // Detection, FeatureModes, Checker and Callbacks, and the packages receive them.
            c.RegisterInstance<ITextLogger>(Logger);
            c.RegisterInstance<IThreadSafeList<ConnectedDevice>>(Devices);
            c.RegisterInstance<IDeviceDetection>(Detection);
            c.RegisterInstance<IFeatureModeEvents>(FeatureModes);
            c.RegisterInstance(new MacroEventDictionary());
            c.RegisterInstance<IMacroCallback>(Callbacks);
            c.RegisterInstance<IGUIDCallback>(Callbacks);
            c.RegisterInstance<IKeymapSwitchCallback>(Callbacks);
            c.RegisterInstance<IWindowsCommandCallback>(Callbacks);
            c.RegisterInstance<IInterDeviceCallback>(Callbacks);
            c.RegisterInstance<IProfileCallback>(Callbacks);
            c.RegisterInstance<IBrightnessCallback>(Callbacks);
            c.RegisterInstance<ISensorCalibrationCallback>(Callbacks);
            c.RegisterInstance<IDPICallback>(Callbacks);
            // One ChromaLighting object serves both interfaces, so the state and the manager share
            // data.
            var lighting = new ChromaLighting(Journal);
            c.RegisterInstance<IChromaLightingState>(lighting);
            c.RegisterInstance<IChromaLightingManager>(lighting);
            // FeatureManager is the only service here that the container builds itself, once, as a
            // singleton.
            c.Register<IFeatureManager, FeatureManager>(Lifestyle.Singleton);
            c.RegisterInstance<IMappingCallbackManager>(MappingCallbacks);
            c.RegisterInstance<IMappingsChecker>(Checker);

            // Appended to collections rather than registered singly, so packages that take all
            // resolvers of an interface receive these. Every ProfileSettings below shares the one
            // Profiles store.
            c.Collection.AppendInstance<IDataProfileResolver>(Profiles);
            c.Collection.AppendInstance<IDataFeatureResolver<PollingRate>>(new ProfileSettings<PollingRate>(Profiles));
            c.Collection.AppendInstance<IDataFeatureResolver<DPI>>(new ProfileSettings<DPI>(Profiles));
            c.Collection.AppendInstance<IDataFeatureResolver<DPIStages>>(new ProfileSettings<DPIStages>(Profiles));
            c.Collection.AppendInstance<IDataFeatureResolver<LedBrightness>>(new ProfileSettings<LedBrightness>(Profiles));
            c.Collection.AppendInstance<IDataFeatureResolver<LedPowerSettings>>(new ProfileSettings<LedPowerSettings>(Profiles));
            c.Collection.AppendInstance<IDataMappingsResolver>(new MappingsData(Profiles));
            // These DeviceSettings are built without Profiles, so UI settings and system lighting
            // are not kept in the profile store.
            c.Collection.AppendInstance<IDataFeatureResolver<UISettings>>(new DeviceSettings<UISettings>());
            c.Collection.AppendInstance<IDataFeatureResolver<SystemLighting>>(new DeviceSettings<SystemLighting>());
            c.Collection.AppendInstance<IDataSensorCalibrationResolver_Pixart<PixartCalibrationData, PixartCalibration>>(new SensorCalibrationData());
            // This mouse's buttons, each mapped to itself by default.
            var defaults = new DeviceSettings<DefaultMappings>();
            // Range(1, 7) yields DKMInput values 1 to 7, giving seven Button mappings.
            var defaultMappings = new DefaultMappings
            {
                Device = Mouse,
                MappingList = Enumerable.Range(1, 7).Select(i => new Mapping { InputType = InputType.Button, DKMInput = (DKMInput)i }).ToList()
            };
            defaults.Add(ref defaultMappings);
            c.Collection.AppendInstance<IDataFeatureResolver<DefaultMappings>>(defaults);

            IPackage[] packages =
            {
                new DeathAdderElitePackage(), new CMappingPackage(), new CDeviceStatusPackage(), new CDriverModePackage(),
                new CLightingBrightnessPackage(), new CLightingPwrStatePackage(), new CPollingRatePackage(),
                new CSensitivityPackage(), new CSurfaceCalPixartPackage()
            };
            // Every package must register before Verify, because the container cannot be changed
            // once it has been verified or used.
            foreach (IPackage package in packages)
                package.RegisterServices(c);
            // Verify builds every registration once, so a missing dependency throws here in the
            // constructor rather than on the first command.
            c.Verify();

            // First throws if no package registered a BaseConfigurator. If several did, the first
            // registered is used.
            Configurator = c.GetAllInstances<BaseConfigurator>().First();
            // Runs last because it sends a command through Configurator, which must already be
            // set.
            StartUp();
        }

        /// <summary>A connected mouse passes the firmware check and is started in mode 2.</summary>
        private void StartUp()
        {
            // The firmware check runs before the mode is set. The journal records both results.
            CheckFirmware(Mouse, true);
            Journal.Add($"start-up {(Do<FeatureMode>(r => r.Set(new FeatureMode { Device = Mouse, Mode = 2 })) ? "ok" : "failed")}");
        }

        /// <summary>
        /// Product ID, type and name are fixed; only the handle differs between mice.
        /// </summary>
        private static Device NewMouse() =>
            new Device { Product_ID = 0x005C, Handle = ++s_lastHandle, Type = 1, Name = "Ixtelin DeathAdder Elite" };

        private void CheckFirmware(Device device, bool added)
        {
            // Only checks whose PID equals the device's product ID run. Their DeviceAdded or
            // DeviceRemoved results go to the journal.
            foreach (IFirmwareCheck check in Container.GetAllInstances<IFirmwareCheck>().Where(f => f.PID == device.Product_ID))
                Journal.Add($"firmware check {(added ? check.DeviceAdded(device.Product_ID, (ulong)device.Handle) : check.DeviceRemoved((ulong)device.Handle))}");
        }

        /// <summary>
        /// Each configurator feature id is matched against Features plus three extra types by their
        /// _id field. First throws if an id matches none of them. The journal lines follow; right
        /// after construction these are the start-up entries.
        /// </summary>
        public string Describe() =>
            $"{Configurator.DeviceInstance.Name} (0x{Configurator.DeviceInstance.Product_ID:X4}), handle {Mouse.Handle}, features: " +
            string.Join(", ", Configurator.Features.Select(id => Features.Concat(new[] { typeof(PixartCalibration), typeof(ChromaSDK), typeof(LightingEffects) })
                .First(t => IdOf(t) == id).Name)) + Environment.NewLine + string.Join(Environment.NewLine, Journal);

        /// <summary>
        /// GetField without binding flags finds only a public field, so a type with no public _id
        /// gives null and never matches an id.
        /// </summary>
        private static Guid? IdOf(Type type) => (Guid?)type.GetField("_id")?.GetValue(null);

        /// <summary>Runs one line and gives back what it printed, the host's journal included.</summary>
        public string Execute(string line)
        {
            // Empty entries are dropped, so a blank or all-space line has no words and returns "".
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return "";

            // Only the third and later words that contain '=' become arguments; they are split at
            // the first '=', and keys ignore case. For example, "DPI Set X=800 Y=800" gives {X:
            // 800, Y: 800}.
            var args = words.Skip(2).Select(w => w.Split(new[] { '=' }, 2)).Where(kv => kv.Length == 2)
                .ToDictionary(kv => kv[0], kv => kv[1], StringComparer.OrdinalIgnoreCase);
            // Cleared before the line runs, so the output holds only entries caused by this line.
            Journal.Clear();
            string result;
            try
            {
                result = words[0] == "state" ? Module1.Describe(Mouse.Handle)
                       : words[0] == "host" ? Raise(words.Skip(1).ToArray())
                       : Command(words[0], words.Length > 1 ? words[1] : "", args);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException || e is KeyNotFoundException
                                       || e is ArgumentException || e is IndexOutOfRangeException)
            {
                result = $"bad line: {e.Message}";
            }
            // The result comes first, then each journal entry on its own line.
            return string.Join(Environment.NewLine, new[] { result }.Concat(Journal));
        }

        private string Raise(string[] words)
        {
            // The whole host line is echoed back in the reply.
            string what = string.Join(" ", words);
            switch (words.FirstOrDefault())
            {
                case "plug":
                    // The new mouse gets a fresh handle and then goes through the same start-up as
                    // the first one.
                    Mouse = NewMouse();
                    Devices.Add(Mouse);
                    Detection.Add(Mouse);
                    StartUp();
                    break;
                case "unplug":
                    // Mouse keeps pointing at the removed device, so later lines still name its
                    // handle.
                    Devices.Remove(Mouse);
                    Detection.Remove(Mouse);
                    CheckFirmware(Mouse, false);
                    break;
                case "clutch":
                    // A missing second word throws IndexOutOfRangeException, which Execute reports
                    // as a bad line; any word other than "down" means released.
                    Callbacks.DPIClutch(Mouse.Handle, 400, 400, words[1] == "down");
                    break;
                case "mappings-updated":
                    Checker.RaiseMappingsUpdated(Mouse.Handle);
                    break;
                case "calibration" when words[1] == "measured":
                    // Numbers after "measured" are padded with seven zeros, so p always has at
                    // least seven entries. "host calibration measured 5 6" gives Param1 = 5,
                    // Param2 = 6 and zeros for the rest. A word that is not a number throws
                    // FormatException.
                    uint[] p = words.Skip(2).Select(uint.Parse).Concat(new uint[7]).ToArray();
                    Module1.CalibrationMeasured(Mouse.Handle, new sSCalPh1Data
                    {
                        Param1 = p[0], Param2 = p[1], Param3 = p[2], Param4 = p[3], Param5 = p[4], Param6 = p[5], Param7 = p[6]
                    });
                    break;
                case "calibration" when words[1] == "stopped":
                    // The stop event carries an empty payload.
                    Module1.Raise(Mouse.Handle, eFTCbEvent.eFTSCalStopped, new byte[0]);
                    break;
                case "brightness":
                    Module1.DeviceBrightnessChange(Mouse.Handle, int.Parse(words[1]));
                    break;
                case "brightness-state":
                    // Any word other than "on" turns it off.
                    Module1.DeviceBrightnessState(Mouse.Handle, words[1] == "on");
                    break;
                case "lock":
                    // Every registered function lock is set, and each result is appended to the
                    // reply. With none registered, the reply just echoes the line.
                    foreach (IDeviceMappingsFunctionLock functionLock in Container.GetAllInstances<IDeviceMappingsFunctionLock>())
                        what += $": {functionLock.SetFunctionLock(Mouse, words[1] == "on")}";
                    break;
                default:
                    // Returned without the "host:" prefix, so an unrecognised line is visible as
                    // such.
                    return $"unknown host line: {what}";
            }
            return $"host: {what}";
        }

        /// <summary>
        /// The reply's ok or failed is whatever the configurator's DoCommand returns for the
        /// wrapped call.
        /// </summary>
        private bool Do<T>(Func<IFeatureResolver<T>, bool> run) => Configurator.DoCommand(new Command<T>(run));

        private string Show(bool ok, object item) => $"{(ok ? "ok" : "failed")}: {Format(item)}";

        private string Command(string feature, string verb, Dictionary<string, string> args)
        {
            switch (feature)
            {
                case "Profile": return ProfileCommand(verb, args);
                case "SensorCalibration": return CalibrationCommand(verb, args);
                // Only Set has this special case; other FeatureMode verbs fall through to the
                // generic path below. The events are raised only after a successful Set: mode 3
                // raises DriverModeSet and mode 4 raises FirmwareModeSet.
                case "FeatureMode" when verb == "Set":
                    // The service tells the parts that follow the feature mode.
                    var mode = Item<FeatureMode>(args);
                    bool ok = Do<FeatureMode>(r => r.Set(mode));
                    if (ok && mode.Mode == 3) FeatureModes.RaiseDriverModeSet(Mouse);
                    if (ok && mode.Mode == 4) FeatureModes.RaiseFirmwareModeSet(Mouse);
                    return Show(ok, mode);
                case "MappingState":
                    // Every MappingState verb is treated as a Set through the Mappings resolver.
                    // If that resolver is not an IMappingsResolver, the cast throws
                    // InvalidCastException, which is reported as a bad line.
                    var state = Item<MappingState>(args);
                    return Show(Do<Mappings>(r => ((IMappingsResolver)r).Set(state)), state);
            }

            // The name must equal the type name exactly, including case. An unknown name becomes a
            // bad-line reply.
            Type type = Features.FirstOrDefault(t => t.Name == feature) ?? throw new ArgumentException($"unknown feature {feature}");
            // A delegate, unlike Invoke, lets what Plain throws through unwrapped.
            return ((Func<string, Dictionary<string, string>, string>)GetType().GetMethod(nameof(Plain), BindingFlags.NonPublic | BindingFlags.Instance)
                .MakeGenericMethod(type).CreateDelegate(typeof(Func<string, Dictionary<string, string>, string>), this))(verb, args);
        }

        /// <summary>
        /// The lambdas capture the local item, so whatever Add or Get writes back through ref is
        /// what Show prints.
        /// </summary>
        private string Plain<T>(string verb, Dictionary<string, string> args) where T : new()
        {
            T item = Item<T>(args);
            switch (verb)
            {
                case "Add": return Show(Do<T>(r => r.Add(ref item)), item);
                case "Delete": return Show(Do<T>(r => r.Delete(item)), item);
                case "Get": return Show(Do<T>(r => r.Get(ref item)), item);
                case "Set": return Show(Do<T>(r => r.Set(item)), item);
            }
            // Reached only after Item has already parsed the arguments, so a parse error is
            // reported before an unknown verb.
            throw new ArgumentException($"unknown verb {verb}");
        }

        private string ProfileCommand(string verb, Dictionary<string, string> args)
        {
            // Only Add and Import use these parsed values; the other verbs overwrite profile
            // through Target.
            Profile profile = Item<Profile>(args);
            // The profile a command is about: the one at Index, else the active one.
            bool Target(IFeatureResolver<Profile> r)
            {
                profile = new Profile { Device = Mouse };
                // Index must parse as an int. Without Index, the resolver's Get decides which
                // profile is returned.
                return args.TryGetValue("Index", out string index) ? ((IProfileResolver)r).GetAt(int.Parse(index), ref profile) : r.Get(ref profile);
            }

            bool ok;
            switch (verb)
            {
                case "Add": ok = Do<Profile>(r => r.Add(ref profile)); break;
                case "Import": ok = Do<Profile>(r => ((IProfileResolver)r).Import(ref profile)); break;
                case "Get": case "GetAt": ok = Do<Profile>(r => Target(r)); break;
                // The && means Set, Delete, Duplicate and Rename run only if Target found a
                // profile.
                case "Set": ok = Do<Profile>(r => Target(r) && r.Set(profile)); break;
                case "Delete": ok = Do<Profile>(r => Target(r) && r.Delete(profile)); break;
                case "Duplicate": ok = Do<Profile>(r => Target(r) && ((IProfileResolver)r).Duplicate(ref profile)); break;
                case "Rename":
                    // The line's values are applied to the fetched profile. Properties of type
                    // Device or Profile are never touched by Item.
                    ok = Do<Profile>(r => Target(r) && ((IProfileResolver)r).Rename(Item(args, profile)));
                    break;
                case "Count":
                    int count = 0;
                    // count is captured by the lambda and filled through ref before the reply is
                    // built.
                    ok = Do<Profile>(r => ((IProfileResolver)r).Count(Mouse, ref count));
                    return $"{(ok ? "ok" : "failed")}: {count} profiles";
                default: throw new ArgumentException($"unknown verb {verb}");
            }
            return Show(ok, profile);
        }

        private string CalibrationCommand(string verb, Dictionary<string, string> args)
        {
            var calibration = new SensorCalibration { Device = Mouse };
            Surface surface = null;
            // The surface a command is about, by its name.
            bool Find(IFeatureResolver<SensorCalibration> r)
            {
                // A line without a Surface argument throws KeyNotFoundException, which Execute
                // reports as a bad line. A name that matches no surface makes Find return false,
                // so the call after && is skipped.
                surface = r.Get(ref calibration) ? calibration.Surfaces.Find(s => s.Name == args["Surface"]) : null;
                return surface != null;
            }
            ISensorCalibrationResolver Surfaces(IFeatureResolver<SensorCalibration> r) => (ISensorCalibrationResolver)r;

            bool ok;
            switch (verb)
            {
                case "AddSurface":
                    // A new surface is always of the custom kind; the line supplies the rest, such
                    // as its Name.
                    surface = Item(args, new Surface { SurfaceID = SurfaceID.Surface_Custom });
                    ok = Do<SensorCalibration>(r => Surfaces(r).AddSurface(Mouse, ref surface));
                    break;
                case "RenameSurface": ok = Do<SensorCalibration>(r => Find(r) && Surfaces(r).RenameSurface(Mouse, Item(args, surface))); break;
                case "GetSurface": ok = Do<SensorCalibration>(r => Find(r) && Surfaces(r).GetSurface(Mouse, ref surface)); break;
                case "DeleteSurface": ok = Do<SensorCalibration>(r => Find(r) && Surfaces(r).DeleteSurface(Mouse, surface.Id)); break;
                case "StartCalibration": ok = Do<SensorCalibration>(r => Find(r) && Surfaces(r).StartCalibration(Mouse, surface.SurfaceID, surface.Id)); break;
                // Needs no surface, so it runs even when the line names none.
                case "StopCalibration": ok = Do<SensorCalibration>(r => Surfaces(r).StopCalibration(Mouse)); break;
                case "Get": return Show(Do<SensorCalibration>(r => r.Get(ref calibration)), calibration);
                case "Set":
                    ok = Do<SensorCalibration>(r =>
                    {
                        // With a Surface argument, Find both loads the calibration and picks the
                        // surface; without one, the calibration is only loaded.
                        if (!(args.ContainsKey("Surface") ? Find(r) : r.Get(ref calibration)))
                            return false;
                        // The line's values are applied first, then the active surface id is set.
                        // "SensorCalibration Set Surface=Mat" makes Mat's Id active; without a
                        // Surface argument the id stays as loaded or as the line set it.
                        Item(args, calibration).ActiveSurfaceGuid = surface?.Id ?? calibration.ActiveSurfaceGuid;
                        return r.Set(calibration);
                    });
                    return Show(ok, calibration);
                default: throw new ArgumentException($"unknown verb {verb}");
            }
            // Format prints "-" when no surface was found.
            return Show(ok, surface);
        }

        /// <summary>A new item for the mouse with the line's values.</summary>
        private T Item<T>(Dictionary<string, string> args) where T : new()
        {
            T item = new T();
            // Only types that have a Device property are bound to the current mouse; for other
            // types GetProperty returns null and nothing is set.
            typeof(T).GetProperty("Device")?.SetValue(item, Mouse);
            return Item(args, item);
        }

        /// <summary>Sets the item's properties that the line names.</summary>
        private static T Item<T>(Dictionary<string, string> args, T item)
        {
            foreach (var arg in args)
            {
                PropertyInfo property = typeof(T).GetProperty(arg.Key);
                // Unknown keys and read-only properties are skipped without error. Device- and
                // Profile-typed properties are skipped too, so a line cannot point an item at
                // another device or profile.
                if (property == null || !property.CanWrite || property.PropertyType == typeof(Device) || property.PropertyType == typeof(Profile))
                    continue;
                property.SetValue(item, Parse(property.PropertyType, arg.Value));
            }
            return item;
        }

        private static object Parse(Type type, string value)
        {
            // Accepts a member name (case-sensitive) or a number. Any other text throws
            // ArgumentException.
            if (type.IsEnum)
                return Enum.Parse(type, value);
            if (type == typeof(List<DPIStage>))
                return value.Split(',').Select(s => s.Split('x')).Select(xy => new DPIStage { X = uint.Parse(xy[0]), Y = uint.Parse(xy[xy.Length - 1]) }).ToList();
            if (type == typeof(List<Mapping>))
                return value.Split(',').Select(i => new Mapping { InputType = InputType.Button, DKMInput = (DKMInput)ushort.Parse(i) }).ToList();
            // Convert.ChangeType parses with the current culture. Types that are not IConvertible,
            // such as Guid, throw InvalidCastException, which Execute reports as a bad line.
            return Convert.ChangeType(value, type);
        }

        public static string Format(object value)
        {
            switch (value)
            {
                // The string case must come before IEnumerable, or a string would be printed as a
                // list of characters.
                case null: return "-";
                case string s: return s;
                case Device device: return $"#{device.Handle}";
                case Profile profile: return profile.Name;
                case Mapping mapping: return $"{mapping.InputType} {mapping.DKMInput}";
                case IEnumerable list: return $"[{string.Join(", ", list.Cast<object>().Select(Format))}]";
            }
            Type type = value.GetType();
            // IsValueType alone already covers primitives and enums, so every struct is printed
            // through its ToString.
            if (type.IsPrimitive || type.IsEnum || type.IsValueType)
                return value.ToString();
            // Other objects print each readable, non-indexed public property as Name=value,
            // formatted recursively; a Device inside prints only as #handle.
            return string.Join(" ", type.GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .Select(p => $"{p.Name}={Format(p.GetValue(value))}"));
        }
    }

    /// <summary>A configurator command that runs one call on the feature's resolver.</summary>
    public class Command<T> : IConfiguratorCommand<T, bool>
    {
        private readonly Func<IFeatureResolver<T>, bool> _run;

        public Command(Func<IFeatureResolver<T>, bool> run) => _run = run;

        /// <summary>
        /// Stays null when the call succeeds; it is set only when the wrapped call returns false.
        /// </summary>
        public string Error { get; private set; }

        /// <summary>
        /// Allowed only while the configurator has at least one device.
        /// </summary>
        public bool CanExecute(BaseConfigurator configurator) => configurator.Devices.Any();

        public void Execute(IFeatureResolver<T> resolver)
        {
            if (!_run(resolver))
                Error = $"{typeof(T).Name} command failed";
        }
    }
}
