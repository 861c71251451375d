/*
 * Writes a device's list of DPI stages and its active stage through the native module. Get, Add
 * and Delete return false.
 */
#region Using Directives

using Common.Internal;
using System;
using Contract.DPIStagesLib;
using RSy3_ManagedCommon;

#endregion

namespace Resolver
{
    public class DPIStageResolver : IDeviceFeatureResolver<DPIStages>, IDisposable
    {
        private int m_Id;

        public DPIStageResolver()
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

        public virtual bool Add(ref DPIStages rpItem)
        {
            return false;
        }

        public virtual bool Delete(DPIStages pItem)
        {
            return false;
        }

        public virtual bool Get(ref DPIStages rpItem)
        {
            return false;
        }

        /// <summary>
        /// Sends the stages and the active stage to the device.
        /// </summary>
        public virtual unsafe bool Set(DPIStages pItem)
        {
            // The buffer lives on the stack and is freed when Set returns, so each stage costs
            // stack space. With zero stages, an empty buffer and a count of 0 are sent.
            sDPIStage* stages = stackalloc sDPIStage[pItem.Stages.Count];
            for (int i = 0; i < pItem.Stages.Count; i++)
                stages[i] = new sDPIStage { X = pItem.Stages[i].X, Y = pItem.Stages[i].Y };

            // ActiveStage is passed as given, with no check against the stage count here, and the
            // native call's result is returned directly.
            using (CDeviceInstM a_pDevice = new CDeviceInstM(pItem.Device))
                return Module1.Sens_SetDPIStages(a_pDevice.DeviceInst(), stages, (uint)pItem.Stages.Count, pItem.ActiveStage);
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
