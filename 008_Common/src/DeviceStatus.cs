/*
 * Bridges a device-status feature to Module1 native calls and plugs it into a SimpleInjector
 * container. The package's constructor initializes the feature, and its Dispose(true)
 * deinitializes it. RegisterServices adds DeviceStatusM as a singleton IFirmwareCheck.
 * DeviceStatusM reads the module PID once, when it is constructed, and forwards device add and
 * remove notifications to Module1, returning its result. Because RegisterServices needs a
 * constructed package, Feature_Init has already run before the container can build DeviceStatusM.
 */
using System;
using System.Runtime.InteropServices;
using SimpleInjector;
using SimpleInjector.Advanced;
using SimpleInjector.Packaging;
using Common.FirmwareCheckLib;

namespace Common
{
    public class DeviceStatusM : IFirmwareCheck, IDisposable
    {
        private uint _PID = 0;

        public DeviceStatusM()
        {
            // PID is read only here. After this it changes only through the setter.
            PID = Module1.Feature_GetModulePid();
        }

        [return: MarshalAs(UnmanagedType.U1)] // STDMETHOD_(BOOLEAN, DeviceAdded) (THIS_ _In_ UINT Pid, _In_ ULONG_PTR hInst) PURE;
        public virtual bool DeviceAdded(uint Pid, ulong hInst)
        {
            var ret = Module1.DeviceStatus_AddDevice(Pid, hInst);
            // Keeps this instance reachable until the native call has returned.
            GC.KeepAlive(this);
            return ret;
        }

        [return: MarshalAs(UnmanagedType.U1)] // STDMETHOD_(BOOLEAN, DeviceRemoved) (THIS_ _In_ ULONG_PTR hInst) PURE;
        public virtual bool DeviceRemoved(ulong hInst)
        {
            var ret = Module1.DeviceStatus_RemoveDevice(hInst);
            GC.KeepAlive(this);
            return ret;
        }


        // PROPERTY: uint32 PID [get, set] 
        //   ===============================
        public virtual uint PID
        {
            get { return _PID; }
            set { _PID = value; }
        }
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }


    public class CDeviceStatusPackage : IPackage,IDisposable
    {
        public CDeviceStatusPackage()
        {
            Module1.Feature_Init();
        }

        private void Feature_DeInit()
        {
            Module1.Feature_DeInit();
        }

        public virtual void RegisterServices(Container container)
        {
            // Appending instead of registering lets other packages add their own IFirmwareCheck
            // implementations. Singleton gives one DeviceStatusM per container.
            container.AppendToCollection(typeof(IFirmwareCheck), Lifestyle.Singleton.CreateRegistration<DeviceStatusM>(container));
        }


        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // The feature is released only on the disposing path that Dispose() takes.
                Module1.Feature_DeInit();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
