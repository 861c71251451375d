#region Using Directives

using Common.Internal;
using System;
using Contract.DPIStagesLib;

#endregion

namespace Resolver
{
    public class DPIStageResolver : IDeviceFeatureResolver<DPIStages>, IDisposable
    {
        private int m_Id;

        /// <summary>
        /// The Id is read once at construction from Feature_GetModulePid and narrowed to int.
        /// </summary>
        public DPIStageResolver()
        {
            Id = (int)NativeMethods.Feature_GetModulePid();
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

        /// <summary>
        /// Always returns false and leaves rpItem unchanged.
        /// </summary>
        public virtual bool Get(ref DPIStages rpItem)
        {
            return false;
        }

        /// <summary>
        /// This resolver holds no resources, so there is nothing to release here.
        /// </summary>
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
