// Stand-in for the node editor's kernel enumerations.
using System;

namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess { item = 0, list = 1, tree = 2 }
    public enum GH_ParameterSide { Input, Output }
    public enum GH_RuntimeMessageLevel { Blank = 0, Remark = 1, Warning = 10, Error = 20 }
    public enum GH_DataMapping { None, Flatten, Graft }
    public enum GH_SolutionPhase { Blank, Collecting, Collected, Computing, Computed, Failed, None }
    public enum GH_SolutionMode { Default, Silent }
    public enum GH_ProcessStep { Idle, Process }
    public enum GH_LibraryLicense { unset, opensource }
    public enum GH_ObjectEventType { Custom, NickName, NickNameAccepted, Icon, IconDisplayMode, Sources, Layout, PersistentData }
    public enum GH_DocumentContext { None, Loaded, Unloaded, Open, Close, Lock, Unlock }
    public enum GH_ObjectResponse { Ignore, Handled, Capture, Release }
    [Flags]
    public enum GH_FileWatcherEvents { Changed = 1, Created = 2, Deleted = 4, Renamed = 8, All = 15 }

    [Flags]
    public enum GH_Exposure
    {
        hidden = 1,
        primary = 2,
        secondary = 4,
        tertiary = 8,
        quarternary = 16,
        quinary = 32,
        senary = 64,
        septenary = 128,
        octonary = 256,
        obscure = 65536,
    }
}
