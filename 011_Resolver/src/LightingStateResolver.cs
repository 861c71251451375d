/*
 * Applies an LED power state to a device by writing a brightness value through
 * Module1.LTPwrSt_SetBrightness. The constructor passes every already-connected device to
 * Module1.Feature_AddDevice and subscribes to detection events, so later arrivals and removals go
 * through Feature_AddDevice and Feature_RemoveDevice. Set turns state 0 into brightness 0 and
 * state 1 into a brightness read from a system-lighting resolver (device type 10) or an
 * LED-brightness resolver (other types). Each resolver is picked by matching product id, with the
 * resolver whose Id is 0 as the fallback. Add, Delete and Get always return false.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Common.Configurator;
using Common.DeviceDetection;
using Common.Internal;
using Common.LightingLib;
using Contract.LedBrightnessLib;
using Contract.LedPowerStateLib;
using Contract.LightingEffectsLib;
using Contract.System.LightingLib;
using RSy3_ManagedCommon;
using SimpleInjector;
using SimpleInjector.Packaging;

namespace Resolver
{
	public class LightingStateResolver : IDeviceFeatureResolver<LedPowerState>, IDisposable
	{
		/// <summary>
		/// Backing value for Id, filled once in the constructor from Module1.Feature_GetModulePid.
		/// </summary>
		private int m_id;

		private IFeatureManager m_featureManager;

		private IChromaLightingState m_chromaLightingState;

		private IEnumerable<IDataFeatureResolver<LedBrightness>> m_ledBrightnessResolvers;

		private IEnumerable<IDataFeatureResolver<SystemLighting>> m_systemLightingResolvers;

		public unsafe LightingStateResolver(IDeviceDetection detection, IThreadSafeList<ConnectedDevice> devices, IFeatureManager featureManager, IChromaLightingState chromaLightingState, IEnumerable<IDataFeatureResolver<LedBrightness>> ledPowerSettingsResolvers, IEnumerable<IDataFeatureResolver<SystemLighting>> systemLightingResolvers)
		{
			m_featureManager = featureManager;
			m_chromaLightingState = chromaLightingState;
			m_ledBrightnessResolvers = ledPowerSettingsResolvers;
			m_systemLightingResolvers = systemLightingResolvers;
			// With a null detection the resolver still works for devices connected now, but it
			// never learns of later changes.
			if (detection != null)
			{
				detection.DeviceAdded += DeviceAdded;
				detection.DeviceRemoved += DeviceRemoved;
			}
			// Devices connected before this resolver existed raise no DeviceAdded event, so they
			// are registered here.
			foreach (ConnectedDevice item in devices.List)
			{
				using CDeviceInstM deviceInst = new CDeviceInstM(item.Device);
				Module1.Feature_AddDevice((sDeviceInst*)deviceInst.DeviceInst());
			}
			Id = (int)Module1.Feature_GetModulePid();
			// Keeps the instance reachable until after the native calls above have finished.
			GC.KeepAlive(this);
		}

		public unsafe virtual void DeviceAdded(DeviceDetection_EventArgs pArgs)
		{
			using CDeviceInstM deviceInst = new CDeviceInstM(pArgs.Device);
			Module1.Feature_AddDevice((sDeviceInst*)deviceInst.DeviceInst());
			GC.KeepAlive(this);
		}

		public unsafe virtual void DeviceRemoved(DeviceDetection_EventArgs pArgs)
		{
			using CDeviceInstM deviceInst = new CDeviceInstM(pArgs.Device);
			Module1.Feature_RemoveDevice((sDeviceInst*)deviceInst.DeviceInst());
			GC.KeepAlive(this);
		}

		public virtual int Id
		{
			get
			{
				return m_id;
			}
			set
			{
				m_id = value;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool Add(ref LedPowerState rpItem)
		{
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool Delete(LedPowerState pItem)
		{
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool Set(LedPowerState pItem)
		{
			bool failed = false;
			using (CDeviceInstM deviceInst = new CDeviceInstM(pItem.Device))
			{
				// Read once, up front, and used only when an unlinked system-lighting setting must
				// choose between its plugged-in and battery values.
				System.Windows.Forms.PowerLineStatus powerLineStatus = System.Windows.Forms.SystemInformation.PowerStatus.PowerLineStatus;
				// The Chroma state is updated before the brightness work, and its outcome does not
				// affect the return value.
				if (m_featureManager.HasFeature(pItem.Device, LightingEffects._id) && m_chromaLightingState != null)
				{
					bool state = pItem.State != 0;
					m_chromaLightingState.SetState(state, pItem.Device);
				}
				// Any state other than 0 or 1 writes no brightness, and Set returns true.
				if (pItem.State == 0)
				{
					if (!Module1.LTPwrSt_SetBrightness((sDeviceInst*)deviceInst.DeviceInst(), 0u))
					{
						failed = true;
					}
				}
				else if (pItem.State == 1)
				{
					if (pItem.Device.Type == 10)
					{
						IDataFeatureResolver<SystemLighting> systemLightingResolver = null;
						// The loop does not break, so if several resolvers share the product id,
						// the last one wins.
						foreach (IDataFeatureResolver<SystemLighting> resolver in m_systemLightingResolvers)
						{
							if (resolver.Id == (int)pItem.Device.Product_ID)
							{
								systemLightingResolver = resolver;
							}
						}
						if (systemLightingResolver == null)
						{
							// Fallback to a generic resolver with Id 0, again taking the last
							// match.
							foreach (IDataFeatureResolver<SystemLighting> resolver in m_systemLightingResolvers)
							{
								if (resolver.Id == 0)
								{
									systemLightingResolver = resolver;
								}
							}
						}
						if (systemLightingResolver == null)
						{
							failed = true;
						}
						else
						{
							SystemLighting systemLighting = new SystemLighting();
							systemLighting.Device = pItem.Device;
							// If Get returns false, nothing is written and failed stays false, so
							// Set still reports success.
							if (systemLightingResolver.Get(ref systemLighting))
							{
								uint storedBrightness;
								bool isOn;
								// A linked setting uses one IsOn and Brightness pair for every
								// power source. Otherwise the pair for the current power line is
								// used, Unknown counts as plugged in, and any other status turns
								// the lights off.
								if (systemLighting.IsLinked)
								{
									isOn = systemLighting.IsOn;
									storedBrightness = systemLighting.Brightness;
								}
								else
								{
									switch (powerLineStatus)
									{
									case System.Windows.Forms.PowerLineStatus.Online:
									case System.Windows.Forms.PowerLineStatus.Unknown:
										isOn = systemLighting.PluggedInBrightness.IsOn;
										storedBrightness = systemLighting.PluggedInBrightness.Brightness;
										break;
									case System.Windows.Forms.PowerLineStatus.Offline:
										isOn = systemLighting.OnBatteryBrightness.IsOn;
										storedBrightness = systemLighting.OnBatteryBrightness.Brightness;
										break;
									default:
										isOn = false;
										storedBrightness = 0u;
										break;
									}
								}
								uint brightness;
								// Example: with isOn false and a stored brightness of 80, the
								// value written is 0.
								if (isOn)
								{
									brightness = storedBrightness;
								}
								else
								{
									brightness = 0u;
								}
								if (!Module1.LTPwrSt_SetBrightness((sDeviceInst*)deviceInst.DeviceInst(), brightness))
								{
									failed = true;
								}
							}
						}
					}
					else
					{
						IDataFeatureResolver<LedBrightness> ledBrightnessResolver = null;
						foreach (IDataFeatureResolver<LedBrightness> resolver in m_ledBrightnessResolvers)
						{
							if (resolver.Id == (int)pItem.Device.Product_ID)
							{
								ledBrightnessResolver = resolver;
							}
						}
						if (ledBrightnessResolver == null)
						{
							foreach (IDataFeatureResolver<LedBrightness> resolver in m_ledBrightnessResolvers)
							{
								if (resolver.Id == 0)
								{
									ledBrightnessResolver = resolver;
								}
							}
						}
						if (ledBrightnessResolver == null)
						{
							failed = true;
						}
						else
						{
							LedBrightness item = new LedBrightness();
							item.Device = pItem.Device;
							if (ledBrightnessResolver.Get(ref item))
							{
								uint brightness;
								// A stored State of 0 forces brightness 0 whatever Brightness
								// holds. For example, State 1 with Brightness 50 writes 50.
								if (item.State == 0)
								{
									brightness = 0u;
								}
								else
								{
									brightness = item.Brightness;
								}
								if (!Module1.LTPwrSt_SetBrightness((sDeviceInst*)deviceInst.DeviceInst(), brightness))
								{
									failed = true;
								}
							}
						}
					}
				}
				GC.KeepAlive(this);
			}
			// Returns true unless no resolver was found or a LTPwrSt_SetBrightness call returned
			// false.
			return !failed;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool Get(ref LedPowerState rpItem)
		{
			return false;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}
}
