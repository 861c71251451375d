/*
 * Turns managed mapping requests into device calls inherited from MappingBase. Each setter wraps
 * the Device in a CDeviceInstM and passes its DeviceInst() pointer to SetMappingEnabled,
 * SetMapping or SetMappingFunctionLock. The wrapper is disposed before the method returns.
 * Set(Mappings) walks the mapping list, converting each entry through CMapCtrlM, and records
 * button inputs that Module1 classifies through AddWsDKMInput. Add, Delete and Get(ref) return
 * false unconditionally. The constructor stores GetModulePid() as Id.
 */
namespace Resolver
{
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using Common.DeviceCallbacks;
    using Common.DeviceDetection;
    using Common.Feature.ModeLib;
    using Common.Internal;
    using Common.MacroLib;
    using Common.MappingsLib;
    using Contract.Common;
    using Contract.MappingsLib;
    using Contract.MappingStateLib;
    using MappingBaseM;
    using RSy3_ManagedCommon;

    public class MappingsResolver : MappingBase, IDeviceMappingsResolver, IDeviceMappingsFunctionLock
    {
        #region Private fields
        private int id;
        #endregion

        #region Public constructors
        public MappingsResolver(IDeviceDetection pDetection, IFeatureModeEvents pIFeatureMode, IThreadSafeList<ConnectedDevice> pDevices, MacroEventDictionary pWsMacroEvents, IMacroCallback pMacroCallback, IGUIDCallback pGUIDCallback,
            IWindowsCommandCallback pIWsCbCmd,
            IInterDeviceCallback pIWsCbID,
            IBrightnessCallback pIWsCbLed,
            IKeymapSwitchCallback pIWsCbKMSwitch,
            IProfileCallback pIWsCbProfile)
            : base(pDetection, pIFeatureMode, pDevices, pWsMacroEvents, pMacroCallback, pGUIDCallback, pIWsCbCmd, pIWsCbID, pIWsCbLed, pIWsCbKMSwitch,
                   pIWsCbProfile)
        {
            // flag becomes true only after Id has been assigned. If GetModulePid throws, the
            // finally block releases the base with Dispose(true) before the exception leaves the
            // constructor.
            bool flag = false;
            try
            {
                this.Id = GetModulePid();
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }
        #endregion

        #region Public methods
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
        {
            // On the disposing path, the local cleanup sits inside try so that base.Dispose(true)
            // still runs if the cleanup throws. The return keeps execution from also reaching
            // base.Dispose(false).
            if (A_0)
            {
                try
                {
                    bit();
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            base.Dispose(false);
        }

        [return: MarshalAs(UnmanagedType.U1)] public virtual bool Add(ref Mappings rpItem)
        {
            return false;
        }


        /// <summary>
        /// Delete settings
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] public virtual bool Delete(Mappings pItem)
        {
            return false;
        }


        // <summary>
        // Enables/Disables one mapping setting by itself
        // </summary>
        [return: MarshalAs(UnmanagedType.U1)] public virtual unsafe bool Set(MappingState pItem)
        {
            bool result;
            using (CDeviceInstM lpDeviceInst = new CDeviceInstM(pItem.Device))
            {
                // Only a State of exactly 1 enables the mapping. Any other value, for example 0 or
                // 2, disables it.
                byte statecode = (pItem.State == 1) ? (byte)1 : (byte)0;
                result = SetMappingEnabled(lpDeviceInst.DeviceInst(), statecode == 1);
            }
            // Keeps this instance reachable until the device call above has finished.
            GC.KeepAlive(this);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)] public virtual unsafe bool Set(Mappings pItem)
        {
            bool ret = true;
            CDeviceInstM lpDeviceInst = new CDeviceInstM(pItem.Device);
            using (lpDeviceInst)
            {
                // hasError accumulates over all items. Because SetMapping is evaluated before the
                // || operator, SetMapping is still called for every item even after an earlier
                // failure.
                bool hasError = false;
                foreach (var item in pItem.MappingList)
                {
                    // DKMInput stays 0 for non-button items. Only button items read the value from
                    // the converted control.
                    ushort DKMInput = 0;
                    using (CMapCtrlM mapCtrl = new CMapCtrlM(item))
                    {
                        if (item.InputType == InputType.Button)
                        {
                            DKMInput = mapCtrl.MapCtrl()->DKMInput;
                            // ret is still true here, so this tests whether
                            // IsInterDeviceCommandKey returns true. The cast to byte checks only
                            // the low 8 bits, so 0x0123 is tested as 0x23.
                            if (Module1.IsInterDeviceCommandKey((byte)DKMInput) == ret)
                            {
                                // Records the converted control value paired with the item's own
                                // DKMInput in the base class.
                                base.AddWsDKMInput(DKMInput, item.DKMInput);
                            }
                        }

                        hasError = !SetMapping(lpDeviceInst.DeviceInst(), mapCtrl.MapCtrl(), item) || hasError;
                    }
                }

                GC.KeepAlive(this);

                // Returns true only when every item succeeded. An empty MappingList therefore
                // returns true.
                byte returnCode = hasError ? (byte)0 : (byte)1;
                return returnCode == 1;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)] public virtual bool Get(ref Mappings rpItem)
        {
            return false;
        }


        /// <summary>
        /// Holds the module id assigned in the constructor.
        /// </summary>
        public virtual int Id
        {
            get => this.id;
            set => this.id = value;
        }
        #endregion

        #region Interface implementation
        /// <summary>
        /// set mapping status by device
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] public virtual unsafe bool SetFunctionLock(Device pDevice,[MarshalAs(UnmanagedType.U1)] bool bEnabled)
        {
            bool b;
            using (CDeviceInstM lpDeviceInst = new CDeviceInstM(pDevice))
            {
                // bEnabled is passed through unchanged. The call's result is returned after the
                // device wrapper has been disposed.
                b = SetMappingFunctionLock(lpDeviceInst.DeviceInst(), bEnabled);
            }
            GC.KeepAlive(this);
            return b;
        }
        #endregion

        #region Private methods
        private void bit()
        {
        }
        #endregion
    }
}
