/*
 * Wraps a native mapping and feature layer reached through Module1. CMapCtrlM owns a 16-byte
 * unmanaged block that holds one mapping's input fields until it is disposed. CMappingInit
 * forwards global init and deinit. The abstract MappingBase stores the host's callbacks and
 * follows device detection and feature-mode events, turning each into a native call. It also gives
 * subclasses helpers that pass a native device-instance pointer and values straight through,
 * returning the native bool, plus a lazily created table from ushort ids to DKMInput values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Common.DeviceCallbacks;
using Common.DeviceDetection;
using Common.Feature.Mode;
using Common.Feature.ModeLib;
using Common.Internal;
using Common.MacroLib;
using Contract.Common;
using Contract.MappingsLib;
using RSy3_ManagedCommon;

namespace MappingBaseM
{
    /// <summary>
    /// Owns the unmanaged block behind m_pCtrl, so callers must dispose it; a pointer obtained from
    /// MapCtrl() points to freed memory once Dispose has run.
    /// </summary>
    public unsafe class CMapCtrlM : IDisposable
    {
        /// <summary>
        /// Set in the constructor and reset to null by ReleaseResources, which is how a repeated
        /// release is detected.
        /// </summary>
        sRSy3_MapCtrl* m_pCtrl;

        /// <summary>
        /// Fills a new 16-byte native block with the mapping's input.
        /// </summary>
        public CMapCtrlM(Mapping pMapping)
        {
            m_pCtrl = (sRSy3_MapCtrl*)Module1.@new(16);
            // Both enum values are narrowed to ushort before they are stored in the native fields.
            m_pCtrl->DKMInput = (ushort)pMapping.DKMInput;
            m_pCtrl->InputType = (ushort)pMapping.InputType;
        }

        /// <summary>
        /// The native block is freed only on the disposing path, which Dispose() takes by passing
        /// true.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            unsafe
            {
                if (disposing)
                {
                    ReleaseResources();
                }
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);

            // Keeps this object reachable until the native delete above has finished.
            GC.KeepAlive(this);
        }

        private void ReleaseResources()
        {
            unsafe
            {
                sRSy3_MapCtrl* pCtrl = m_pCtrl;

                // A second Dispose finds m_pCtrl already null and skips the delete, so repeated
                // disposal frees the block once.
                if (pCtrl != null)
                {
                    // The size passed here matches the 16 bytes allocated in the constructor.
                    Module1.delete(pCtrl, 16);
                }

                m_pCtrl = null;
            }
        }

        /// <summary>
        /// Returns the raw pointer, or null after disposal; the block still belongs to this object,
        /// so callers must neither free it nor keep it past Dispose.
        /// </summary>
        public sRSy3_MapCtrl* MapCtrl()
        {
            return m_pCtrl;
        }
    }

    /// <summary>
    /// Static pass-throughs that return the native layer's bool unchanged.
    /// </summary>
    public unsafe class CMappingInit
    {
        /// <summary>
        /// U1 marshals the bool as a single byte.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Init()
        {
            return Module1.Feature_Init();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool DeInit()
        {
            return Module1.Feature_DeInit();
        }
    }

    public abstract unsafe class MappingBase : IDisposable
    {
        /// <summary>
        /// Stored for subclasses; the base class itself never calls any of these callbacks.
        /// </summary>
        protected IMacroCallback m_pIWsCbMacro;
        protected Common.DeviceCallbacks.IGUIDCallback m_pIWsCbGUID;
        protected Common.DeviceCallbacks.IKeymapSwitchCallback m_pIWsCbKMSwitch;
        protected Common.DeviceCallbacks.IBrightnessCallback m_pIWsCbLed;
        protected Common.DeviceCallbacks.IWindowsCommandCallback m_pIWsCbCmd;
        protected Common.DeviceCallbacks.IInterDeviceCallback m_pIWsCbID;
        protected Common.DeviceCallbacks.IProfileCallback m_pIWsCbProfile;

        protected MacroEventDictionary m_pWsMacroEvents;

        /// <summary>
        /// Stays null until the first AddWsDKMInput call creates it.
        /// </summary>
        protected IDictionary<ushort, DKMInput> m_pWsDKMIds;
        protected IDictionary<Int32, CSerialInfo> m_pSerialInfo;

        /// <summary>
        /// Keeps the host's callbacks and macro events, follows device detection and the feature
        /// mode, and registers the devices that are already connected.
        /// </summary>
        protected MappingBase(IDeviceDetection pDetection, IFeatureModeEvents pIFeatureMode, IThreadSafeList<ConnectedDevice> pDevices,
            MacroEventDictionary pWsMacroEvents, IMacroCallback pMacroCallback, IGUIDCallback pGUIDCallback,
            IWindowsCommandCallback pIWsCbCmd, IInterDeviceCallback pIWsCbID, IBrightnessCallback pIWsCbLed,
            IKeymapSwitchCallback pIWsCbKMSwitch, IProfileCallback pIWsCbProfile)
        {
            m_pWsMacroEvents = pWsMacroEvents;
            m_pIWsCbMacro = pMacroCallback;
            m_pIWsCbGUID = pGUIDCallback;
            m_pIWsCbCmd = pIWsCbCmd;
            m_pIWsCbID = pIWsCbID;
            m_pIWsCbLed = pIWsCbLed;
            m_pIWsCbKMSwitch = pIWsCbKMSwitch;
            m_pIWsCbProfile = pIWsCbProfile;

            // A null detection or feature-mode source is allowed; its events are then simply not
            // followed.
            if (pDetection != null)
            {
                pDetection.DeviceAdded += DeviceAdded;
                pDetection.DeviceRemoved += DeviceRemoved;
            }

            if (pIFeatureMode != null)
            {
                pIFeatureMode.DriverModeSet += DriverModeSet;
                pIFeatureMode.FirmwareModeSet += FirmwareModeSet;
            }

            // pDevices must not be null. Devices already connected are replayed through
            // DeviceAdded so they are registered like later arrivals; because DeviceAdded is
            // virtual, a subclass override runs here before the subclass constructor body.
            foreach (ConnectedDevice connectedDevice in pDevices.List)
                DeviceAdded(new DeviceDetection_EventArgs { Device = connectedDevice.Device });
        }

        private void ReleaseResources()
        {
        }
        public virtual void DeviceAdded(DeviceDetection_EventArgs args)
        {
            unsafe
            {
                // A temporary native device-instance wrapper is built from the event's device and
                // disposed as soon as Feature_AddDevice returns.
                using (CDeviceInstM deviceInst = new CDeviceInstM(args.Device))
                {
                    Module1.Feature_AddDevice((sDeviceInst*)deviceInst.DeviceInst());
                }
            }
            GC.KeepAlive(this);
        }
        public virtual void DeviceRemoved(DeviceDetection_EventArgs args)
        {
            unsafe
            {
                // A fresh wrapper is built from the removal event's device; none is kept from
                // DeviceAdded.
                using (CDeviceInstM deviceInst = new CDeviceInstM(args.Device))
                {
                    Module1.Feature_RemoveDevice((sDeviceInst*)deviceInst.DeviceInst());
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Driver mode is signalled with true, and FirmwareModeSet below signals false.
        /// </summary>
        public virtual void DriverModeSet(Device pDevice)
        {
            Module1.Feature_SetDriverMode(true);

            GC.KeepAlive(this);
        }
        public virtual void FirmwareModeSet(Device pDevice)
        {
            Module1.Feature_SetDriverMode(false);

            GC.KeepAlive(this);
        }
        /// <summary>
        /// The native uint is cast to int, so in the default unchecked context a value such as
        /// 0x80000000 becomes int.MinValue.
        /// </summary>
        protected Int32 GetModulePid()
        {
            uint pid = Module1.Feature_GetModulePid();

            GC.KeepAlive(this);
            return (int)pid;
        }
        /// <summary>
        /// This and the helpers below forward to the matching native call, then keep this object
        /// alive until that call has returned.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool ClearMappingCache(sDeviceInst* pDevInst)
        {
            bool result = Module1.Mapping_ClearMappingCache(pDevInst);

            GC.KeepAlive(this);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool SetMappingEnabled(sDeviceInst* pDevInst, [MarshalAs(UnmanagedType.U1)]
                               bool bEnabled)
        {
            bool result = Module1.Mapping_SetEnabled(pDevInst, bEnabled);

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Sends one mapping, held in its native block, to the device.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool SetMapping(sDeviceInst* pDevInst, sRSy3_MapCtrl* pMapCtrl, Mapping pMapping)
        {
            bool result = Module1.Mapping_SetMapping(pDevInst, pMapCtrl);

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// KeymapsCount tells the native call how many sKeymapInfo entries start at pKeymaps.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool SetKeymaps(sDeviceInst* pDevInst, sKeymapInfo* pKeymaps, uint KeymapsCount)
        {
            bool result = Module1.Mapping_SetKeymapList(pDevInst, pKeymaps, KeymapsCount);

            GC.KeepAlive(this);
            return result;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool SetDPadMode(sDeviceInst* pDevInst, sKeymapInfo* rKMInfo, eDPadMode DPadMode)
        {
            bool result = Module1.Mapping_SetDPadMode(pDevInst, rKMInfo, DPadMode);

            GC.KeepAlive(this);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool SetMappingFunctionLock(sDeviceInst* pDevInst, [MarshalAs(UnmanagedType.U1)]
                                    bool bEnabled)
        {
            bool result = Module1.Mapping_SetFunctionLock(pDevInst, bEnabled);

            GC.KeepAlive(this);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool SetGlobalActuationPoint(sDeviceInst* pDevInst, byte ActuationPt)
        {
            bool result = Module1.Mapping_SetAnalogGlobalActuationPoint(pDevInst, ActuationPt);

            GC.KeepAlive(this);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool SetGlobalSecondaryActuationPoint(sDeviceInst* pDevInst, byte ActuationPt)
        {
            bool result = Module1.Mapping_SetAnalogGlobalSecondaryActuationPoint(pDevInst, ActuationPt);

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Indexer assignment adds or replaces, so adding the same DKMId twice keeps the later
        /// DKMInput.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool AddWsDKMInput(ushort DKMId, DKMInput WsDKMInput)
        {
            if (m_pWsDKMIds == null)
            {
                m_pWsDKMIds = new Dictionary<ushort, DKMInput>();

                if (m_pWsDKMIds == null)
                    return false;
            }

            m_pWsDKMIds[DKMId] = WsDKMInput;

            GC.KeepAlive(this);
            return true;
        }


        /// <summary>
        /// (DKMInput)(-1) means not found. It is returned when the table was never created and when
        /// the id is absent, so FindWsDKMInput(3) before any AddWsDKMInput gives -1.
        /// </summary>
        protected DKMInput FindWsDKMInput(ushort DKMId)
        {
            bool expected = true;
            IDictionary<ushort, DKMInput> dkmIds = m_pWsDKMIds;

            if (dkmIds != null)
            {
                DKMInput input = unchecked((DKMInput)(-1));
                if (dkmIds.TryGetValue(DKMId, out input) == expected)
                {
                    GC.KeepAlive(this);
                    return input;
                }
            }
            return unchecked((DKMInput)(-1));
        }
        /// <summary>
        /// FnName and Msg are raw byte strings that the caller must keep valid for the duration of
        /// the call.
        /// </summary>
        protected unsafe void LogMessage(sbyte* FnName, sbyte* Msg)
        {
            Module1.Feature_LogMessage(false, FnName, Msg);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Virtual so that a subclass can add release steps; the base step calls an empty
        /// ReleaseResources and does not unsubscribe the events attached in the constructor.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            unsafe
            {
                if (disposing)
                {
                    ReleaseResources();
                }
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Pairs a serial string with a product id; its type matches the values of m_pSerialInfo.
        /// </summary>
        protected class CSerialInfo
        {
            public string m_pSerialStr;
            public ushort m_Pid;

            public CSerialInfo(string SerialStr, ushort Pid)
            {
                m_pSerialStr = null;
                m_Pid = Pid;
                m_pSerialStr = SerialStr;
            }
        }
    }
}
