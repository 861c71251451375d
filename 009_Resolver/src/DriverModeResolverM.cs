/*
 * Handles the FeatureMode feature for devices by forwarding to native Module1 calls. The
 * constructor registers every already-connected device and subscribes to detection events so that
 * later arrivals and removals are added or removed. It then records the module's pid as Id. Only
 * Set does real work: it turns modes 3 and 4 into an enable flag and passes that flag, with the
 * Synapse-lighting state, to the native layer. Add, Delete and Get report success without doing
 * anything.
 */
namespace Resolver;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Common.ChromaSDKLib;
using Common.DeviceDetection;
using Common.Internal;
using Contract.Feature.Mode;
using RSy3_ManagedCommon;

public class DriverModeResolverM : IDeviceFeatureResolver<FeatureMode>, IDisposable
{
    private int m_id;
    private IChromaLightingManager? m_lighting;

    public unsafe DriverModeResolverM(IDeviceDetection? detection, IThreadSafeList<ConnectedDevice> devices,
        IChromaLightingManager? lighting)
    {
        m_lighting = lighting;
        if (detection != null)
        {
            detection.DeviceAdded += DeviceAdded;
            detection.DeviceRemoved += DeviceRemoved;
        }

        // Devices connected before this point raise no DeviceAdded event, so each is registered
        // here; its CDeviceInstM wrapper is disposed as soon as the call returns.
        foreach (var connectedDevice in devices.List)
        {
            using CDeviceInstM dev = new(connectedDevice.Device);
            Module1.Feature_AddDevice(dev.DeviceInst());
        }

        Id = (int)Module1.Feature_GetModulePid();
        GC.KeepAlive(this);
    }

    public virtual int Id
    {
        get => m_id;
        set => m_id = value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool Add(ref FeatureMode rpItem)
    {
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool Delete(FeatureMode pItem)
    {
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool Set(FeatureMode pItem)
    {
        // Any mode other than 3 or 4 is rejected with false, and nothing is sent to the native
        // layer.
        if (pItem.Mode != 3 && //DRIVER_MODE
            pItem.Mode != 4) //CUSTOM_MODE
        {
            GC.KeepAlive(this);
            return false;
        }

        using CDeviceInstM devInst = new(pItem.Device);

        // Example: Mode 3 gives enable = true and Mode 4 gives enable = false; the native call
        // receives only this flag, not the mode number.
        var enable = pItem.Mode == 3; //Driver Mode is hard coded in lower layer(4=Custom Mode)

        // Without a lighting manager, the Synapse-lighting flag defaults to true.
        var isSinapseLightingEnabled = true;
        if (m_lighting != null)
        {
            // Device is dereferenced with the null-forgiving operator, so Set expects pItem.Device
            // to be non-null here.
            isSinapseLightingEnabled = m_lighting.IsSynapseLightingEnabled(pItem.Device!.Product_ID, true);
        }

        var ok = Module1.DriverMode_SetEnabled(devInst.DeviceInst(), enable, isSinapseLightingEnabled);
        GC.KeepAlive(this);
        return ok;
    }


    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool Get(ref FeatureMode rpItem)
    {
        return true;
    }

    ////////////////////////////////////////////////////////////////////////////////

    #region Device Detection

    /*!
         *  \brief
         * 
         *  Device detection event handler.
         *  
         *  Registers the added device with the feature module.
         */
    public virtual unsafe void DeviceAdded(DeviceDetection_EventArgs args)
    {
        using CDeviceInstM devInst = new(args.Device);

        Module1.Feature_AddDevice(devInst.DeviceInst());
        GC.KeepAlive(this);
    }

    /*!
	 * \brief
	 * 
	 * Device detection event handler.
	 * 
	 * Unregisters the removed device from the feature module.
	 */
    public virtual unsafe void DeviceRemoved(DeviceDetection_EventArgs args)
    {
        using CDeviceInstM devInst = new(args.Device);

        Module1.Feature_RemoveDevice(devInst.DeviceInst());
        GC.KeepAlive(this);
    }

    #endregion

    ////////////////////////////////////////////////////////////////////////////////

    #region IDisposable

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }

    #endregion
}
