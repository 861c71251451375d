/*
 * Reads a device's minimum and maximum DPI through the native module. Add, Delete and Set refuse
 * every request by returning false. The Id comes from the module's pid when the resolver is built.
 */
#region Using Directives

using Common.Internal;
using System;
using Contract.DPILimitsLib;
using RSy3_ManagedCommon;

#endregion

namespace Resolver
{
    public class DPILimitsResolver : IDeviceFeatureResolver<DPILimits>, IDisposable
    {
        private int m_Id;

        public DPILimitsResolver()
        {
            Id = (int)Module1.Feature_GetModulePid();
        }

        private void InitializeComponent()
        {
        }

        public virtual int Id
        {
            get { return m_Id; }
            set { m_Id = value; }
        }

        public virtual bool Add(ref DPILimits rpItem)
        {
            return false;
        }

        public virtual bool Delete(DPILimits pItem)
        {
            return false;
        }

        public virtual bool Set(DPILimits pItem)
        {
            return false;
        }

        /// <summary>
        /// Reads the sensor's DPI limits from the device into the item.
        /// </summary>
        public virtual unsafe bool Get(ref DPILimits rpItem)
        {
            // The native call writes into these locals by address, which is why Get is unsafe.
            uint min, max;
            // The device wrapper is disposed as soon as the native call returns.
            using (CDeviceInstM a_pDevice = new CDeviceInstM(rpItem.Device))
            {
                if (!Module1.Sens_GetDPILimits(a_pDevice.DeviceInst(), &min, &max))
                    return false;
            }
            // Min and Max are copied only after a successful call, so on failure the item keeps
            // its earlier values.
            rpItem.Min = min;
            rpItem.Max = max;
            return true;
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
