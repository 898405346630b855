// Stand-in for the host's bus-message enums. protoc renames enum values, so the axis and the
// control type are C# enums, exposed over the messages' int32 fields.

/// <summary>Motion axes reported by the motion manager.</summary>
public enum MotionAxis
{
    Table,
    t1MovingX,
    t1MovingY,
    t2MovingX,
    t2MovingY,
    t1RotateA,
    t2RotateA
}

/// <summary>Acquisition control commands sent to the acquisition server.</summary>
public enum AcqCtrlType
{
    CT_ACQ_TOMO_HYBRID,
    CT_ACQ_DETECTOR_SCAN_CTRL_VIRTUAL_EMI
}

public sealed partial class AxisRealTimeInfo
{
    public MotionAxis EAxis
    {
        get { return (MotionAxis)NAxis; }
        set { NAxis = (int)value; }
    }
}

public sealed partial class AcquisitionCtrl
{
    public AcqCtrlType CtrlType
    {
        get { return (AcqCtrlType)NCtrlType; }
        set { NCtrlType = (int)value; }
    }
}
