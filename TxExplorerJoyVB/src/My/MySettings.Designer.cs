using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;
using System.ComponentModel;

namespace TxExplorerJoyVB.My
{
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed class MySettings : ApplicationSettingsBase
    {
        private static MySettings defaultInstance = ((MySettings)(SettingsBase.Synchronized(new MySettings())));
        [DebuggerNonUserCode]
        public MySettings() { }
        public static MySettings Default
        {
            get { return defaultInstance; }
        }
    }
}
