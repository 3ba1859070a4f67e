/*
 * Event arguments carrying one flag, fixed at construction, that tells handlers whether cloud mode
 * is now active.
 */
using System;

namespace SyveNo.ClientApp
{
    public class CommModeChangedArgs : EventArgs
    {
        #region Constructor

        public CommModeChangedArgs(bool isCloudMode)
        {
            this.IsCloudMode = isCloudMode;
        }

        #endregion

        #region Properties

        public bool IsCloudMode { get; private set; }

        #endregion
    }
}
