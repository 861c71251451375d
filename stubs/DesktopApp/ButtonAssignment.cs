// Stand-in for the desktop app's button-assignment helpers (Ixtelin.Synapse3.ButtonAssignment and
// Ixtelin.Synapse3.ButtonAssignmentFunctionHelper).
using System;
using Ixtelin.Synapse3.Model;

namespace Ixtelin.Synapse3.ButtonAssignment
{
    /// <summary>
    /// Shared keyboard-function editing; it is given the callbacks that enable and disable the
    /// view's Cancel and Save buttons.
    /// </summary>
    public class KeyboardFunctionCommon
    {
        private readonly Action _enableCancelSave;
        private readonly Action _disableCancelSave;

        public KeyboardFunctionCommon(Action enableCancelSave, Action disableCancelSave)
        {
            _enableCancelSave = enableCancelSave;
            _disableCancelSave = disableCancelSave;
        }
    }
}

namespace Ixtelin.Synapse3.ButtonAssignmentFunctionHelper
{
    public static class ButtonAssignmentFunctionHelper
    {
        /// <summary>
        /// True when the pending assignment is not the saved one (models compare with Equals).
        /// </summary>
        public static bool IsButtonAssignmentValueChanged(IBaseModel current, IBaseModel saved)
        {
            return !Equals(current, saved);
        }
    }
}
