// Stand-in for the managed-common interop library: the native structs and enums (global
// namespace, as the native headers declare them) and CDeviceInstM, which wraps a device in a
// native device instance.
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit, Size = 24)]
public struct sDeviceInst
{
    [FieldOffset(0)] public uint pid;
    [FieldOffset(16)] public long device;
}

[StructLayout(LayoutKind.Explicit, Size = 16)]
public struct sRSy3_MapCtrl
{
    [FieldOffset(0)] public ushort DKMInput;
    [FieldOffset(2)] public ushort InputType;
}

[StructLayout(LayoutKind.Sequential)]
public struct sKeymapInfo { public ushort DKMInput; public ushort Keymap; }

[StructLayout(LayoutKind.Sequential)]
public struct sAvParams { public uint Average; public uint Peak; }

[StructLayout(LayoutKind.Sequential)]
public struct sSCalPh1Data { public uint Param1, Param2, Param3, Param4, Param5, Param6, Param7; }

[StructLayout(LayoutKind.Sequential)]
public struct sDPIStage { public uint X; public uint Y; }

public enum eDPadMode { eDPadMode_Keys, eDPadMode_Mouse }

public enum eSCalType { eSCalType_None, eSCalType_Legacy, eSCalType_Preset, eSCalType_PerSurface }

public enum eFTCbEvent { eFTBrightnessChange, eFTBrightnessState, eFTSCalStarted, eFTSCalStopped }

public enum eMouseSurfaceID
{
    eMouseSurface_Invalid = -1, eMouseSurface_Uninitialize = 0,
    eMouseSurface_Touchpad, eMouseSurface_Other, eMouseSurface_Current, eMouseSurface_AluCandyWrapper,
    eMouseSurface_PaperCandyWrapper, eMouseSurface_StainlessSteel, eMouseSurface_AluFoil, eMouseSurface_PlasticCover,
    eMouseSurface_Touchscreen12in, eMouseSurface_PaperCup, eMouseSurface_SoftDrinkCan, eMouseSurface_TemperedGlass,
    eMouseSurface_Jewelry, eMouseSurface_Touchscreen15_6in, eMouseSurface_Touchscreen15_6in_High, eMouseSurface_ConductiveFilm,
    eMouseSurface_Touchscreen11in_High, eMouseSurface_PaperCup_High, eMouseSurface_CoinParkingLot, eMouseSurface_CoinMattel,
    eMouseSurface_Other_HawkV2_0, eMouseSurface_HPMatelPadSD002, eMouseSurface_CheckdeskPad, eMouseSurface_SemiTpFast,
    eMouseSurface_Touchpad_High, eMouseSurface_FabricPad_High, eMouseSurface_FabricPad, eMouseSurface_GT6000,
    eMouseSurface_SSDiagCW101, eMouseSurface_CoinParkingLot_High, eMouseSurface_CoinMattel_High, eMouseSurface_ConductiveFilm_High,
    eMouseSurface_UnderLightCP_User, eMouseSurface_UnderLightCP_Dept, eMouseSurface_JewelryUY, eMouseSurface_Crossed9_LowSI,
    eMouseSurface_Crossed9, eMouseSurface_LcdDisplaySi, eMouseSurface_LcdDisplayHi, eMouseSurface_CarbonFibre_HighRes
}

/// <summary>A native feature callback: device instance, event, event data.</summary>
public delegate void FeatureCallbackFn(IntPtr pDevInst, eFTCbEvent CbEvt, IntPtr pData);

namespace RSy3_ManagedCommon
{
    /// <summary>Owns a native device instance for a device; its handle sits in sDeviceInst.device.</summary>
    public unsafe class CDeviceInstM : IDisposable
    {
        private sDeviceInst* m_pDevInst;

        public CDeviceInstM(Contract.Common.Device device)
        {
            m_pDevInst = (sDeviceInst*)Marshal.AllocHGlobal(sizeof(sDeviceInst));
            *m_pDevInst = new sDeviceInst { pid = device?.Product_ID ?? 0, device = device?.Handle ?? 0 };
        }

        public sDeviceInst* DeviceInst() => m_pDevInst;

        public void Dispose()
        {
            if (m_pDevInst != null)
                Marshal.FreeHGlobal((IntPtr)m_pDevInst);
            m_pDevInst = null;
        }
    }
}
