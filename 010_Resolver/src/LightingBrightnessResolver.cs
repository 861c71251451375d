/*
 * Connects LedBrightness requests and native brightness events between the managed device layer
 * and Module1. The constructor subscribes to device detection events, replays the devices already
 * in the list through DeviceAdded, takes its Id from the native module and registers
 * LedBrightCallbackFn with the native side. Set, DeviceAdded and DeviceRemoved each wrap the
 * device in a fresh CDeviceInstM, pass its DeviceInst() handle to one native call and dispose the
 * wrapper in a finally block. Native brightness events go to the injected IBrightnessCallback.
 */
using System;
using System.Runtime.InteropServices;

namespace Resolver
{
    public unsafe class LightingBrightnessResolver : Common.Internal.IDeviceFeatureResolver<Contract.LedBrightnessLib.LedBrightness>, IDisposable
    {
        private int m_id;
        private Common.Configurator.IFeatureManager m_featureManager;
        private Common.LightingLib.IChromaLightingState m_chromaLightingState;
        private Common.DeviceCallbacks.IBrightnessCallback m_pIWsCb;

        public LightingBrightnessResolver(Common.DeviceDetection.IDeviceDetection detection,
                                          Common.Internal.IThreadSafeList<Common.Internal.ConnectedDevice> devices,
                                          Common.Configurator.IFeatureManager featureManager,
                                          Common.LightingLib.IChromaLightingState chromaLightingState,
                                          Common.DeviceCallbacks.IBrightnessCallback pIWsCb)
        {
            m_featureManager = featureManager;
            m_chromaLightingState = chromaLightingState;
            m_pIWsCb = pIWsCb;

            // When detection is null, only the devices already in the list reach the native side,
            // and later additions or removals are not reported.
            if (detection != null)
            {
                detection.DeviceAdded += DeviceAdded;
                detection.DeviceRemoved += DeviceRemoved;
            }

            // Announces the devices that were connected before this resolver was created, so that
            // Module1 also learns about them.
            foreach (Common.Internal.ConnectedDevice connectedDevice in devices.List)
                DeviceAdded(new Common.DeviceDetection.DeviceDetection_EventArgs { Device = connectedDevice.Device });

            // Id is taken from the native module, not assigned by the container.
            Id = (int)Module1.Feature_GetModulePid();

            // Brightness changes made on the device come back through this callback.
            Module1.Feature_RegisterCallback(LedBrightCallbackFn);
            GC.KeepAlive(this);
        }

        public virtual void DeviceAdded(Common.DeviceDetection.DeviceDetection_EventArgs args)
        {
            RSy3_ManagedCommon.CDeviceInstM __DeviceInst__ = null;
            try
            {
                // The wrapper is built for this call alone and disposed in finally, so its handle
                // is used only for the duration of Feature_AddDevice, even if that call throws.
                __DeviceInst__ = (new RSy3_ManagedCommon.CDeviceInstM(args.Device));

                // Handle device added
                Module1.Feature_AddDevice(__DeviceInst__.DeviceInst());
            }
            finally
            {
                // call Dispose on 'CDeviceInstM' shared instances
                if (__DeviceInst__ != null)
                {
                    __DeviceInst__.Dispose();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Follows the same steps as DeviceAdded, with Feature_RemoveDevice as the native call.
        /// </summary>
        public virtual void DeviceRemoved(Common.DeviceDetection.DeviceDetection_EventArgs args)
        {
            RSy3_ManagedCommon.CDeviceInstM __DeviceInst__ = null;
            try
            {
                __DeviceInst__ = (new RSy3_ManagedCommon.CDeviceInstM(args.Device));

                // Handle device removed
                Module1.Feature_RemoveDevice(__DeviceInst__.DeviceInst());
            }
            finally
            {
                // call Dispose on 'CDeviceInstM' shared instances
                if (__DeviceInst__ != null)
                {
                    __DeviceInst__.Dispose();
                }
            }
            GC.KeepAlive(this);
        }

        public virtual int Id
        {
            //
            // Summary:
            //     Gets the Identifier of the resolver.
            //
            // Returns:
            //     The identifier for the resolver.
            get { return m_id; }
            set { m_id = value; }
        }

        public virtual bool Add(ref Contract.LedBrightnessLib.LedBrightness rpItem)
        {
            // Return 'true' to indicate success
            return false;
        }

        public virtual bool Delete(Contract.LedBrightnessLib.LedBrightness pItem)
        {
            // Return 'true' to indicate success
            return false;
        }

        public virtual bool Set(Contract.LedBrightnessLib.LedBrightness pItem)
        {
            RSy3_ManagedCommon.CDeviceInstM __DeviceInst__ = null;
            bool success;
            try
            {
                __DeviceInst__ = (new RSy3_ManagedCommon.CDeviceInstM(pItem.Device));

                // success becomes true only when LTBright_SetBrightness returns true, and the
                // chroma state update does not affect the result.
                success = false;
                // Devices with either lighting-effects feature also get their chroma on/off state
                // synced. Any nonzero State counts as on, so State 2 passes true.
                if (m_featureManager.HasFeature(pItem.Device, Contract.LightingEffectsLib.LightingEffects._id)
                    || m_featureManager.HasFeature(pItem.Device, Contract.BasicLightingEffectsLib.BasicLightingEffects._id))
                {
                    if (m_chromaLightingState != null)
                    {
                        m_chromaLightingState.SetState((pItem.State != 0), pItem.Device);
                    }
                }

                // Brightness is sent to the native layer whether or not the chroma sync above ran.
                if (Module1.LTBright_SetBrightness(
                    __DeviceInst__.DeviceInst(),
                    pItem.State,
                    pItem.Brightness,
                    0) == true)
                {
                    success = true;
                }
                GC.KeepAlive(this);
            }
            finally
            {
                // call Dispose on 'CDeviceInstM' shared instances
                if (__DeviceInst__ != null)
                {
                    __DeviceInst__.Dispose();
                }
            }

            return success;
        }

        public virtual bool Get(ref Contract.LedBrightnessLib.LedBrightness rpItem)
        {
            // Return 'true' to indicate success
            return false;
        }

        /// <summary>
        /// Handles native events. eFTBrightnessChange forwards the 32-bit value read from pData.
        /// eFTBrightnessState forwards the first byte of pData as a bool, where nonzero means true.
        /// Both events pass the 64-bit value at byte offset 16 of pDevInst, and both are skipped
        /// when either pointer is zero or no callback was injected. Any other event is ignored.
        /// </summary>
        private void  LedBrightCallbackFn(IntPtr pDevInst, eFTCbEvent CbEvt, IntPtr pData)
        {

            Common.DeviceCallbacks.IBrightnessCallback __pIWsCb__;
            if (CbEvt == eFTCbEvent.eFTBrightnessChange)
            {
                if ((m_pIWsCb != null) && (pDevInst != IntPtr.Zero) && (pData != IntPtr.Zero))
                {
                    m_pIWsCb.BrightnessChange(Marshal.ReadInt64(pDevInst, 16), Marshal.ReadInt32(pData));
                }
            }
            else if (CbEvt == eFTCbEvent.eFTBrightnessState)
            {
                // The field is copied to a local first, so the null check and the call use the
                // same reference.
                __pIWsCb__ = m_pIWsCb;
                if ((__pIWsCb__ != null) && (pDevInst != IntPtr.Zero) && (pData != IntPtr.Zero))
                {
                    __pIWsCb__.BrightnessStateChange(Marshal.ReadInt64(pDevInst, 16), (Marshal.ReadByte(pData) != 0));
                }
            }
            GC.KeepAlive(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
