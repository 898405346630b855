// Stand-in for the workstation host's interface libraries: bus, activity protocol,
// serialization, patient database records, logging and the image interfaces.
using System.Collections.Generic;
using System.Diagnostics;

namespace NovelBusInterface
{
    /// <summary>A message on the host's bus; pData holds the protobuf payload.</summary>
    public class BusMessage
    {
        public string sMessageID;
        public string sSourceNodeName;
        public string sFromNodeName;
        public byte[] pData;
        public int nDataLen;
    }
}

namespace NovelProtocolInterface
{
    using NovelBusInterface;

    public enum eActivityStateType { Idle, Running, Finished }

    public enum eDataSourceType { None, RegisterDTO }

    public interface INovelActivity
    {
        string ActivityName { get; }
    }

    /// <summary>What the host hands an activity to send bus messages through.</summary>
    public interface INovelActivityNotify
    {
        void OnSendBusMessage(string messageID, BusMessage message, INovelActivity activity);
    }

    public class NovelDataType
    {
        public eDataSourceType DataSourceType;
    }

    public class NovelDataSource
    {
        public NovelDataType DataType = new NovelDataType();
        public object DataBody;
    }

    public interface INovelActivityDataInputer
    {
        NovelDataSource DataSource { get; }
    }
}

namespace NovelMedicalInterface.Serialize
{
    /// <summary>The host's save/load stream; the text is the serialized parameter record.</summary>
    public interface ISerializeStream
    {
        bool IsSaving();
        string Text { get; set; }
    }
}

namespace NovelDBDefine.DTO.Scan
{
    public class CheckInfoDTO
    {
        public string OrganName;
    }

    public class RegisterDTO
    {
        public CheckInfoDTO CheckInfo;
    }
}

namespace NovelDBDefine.ScanDB
{
    public class CheckInfoEntity : NovelDBDefine.DTO.Scan.CheckInfoDTO
    {
        public string OperateDoctorName;
    }
}

namespace NovelLogManagement
{
    public enum Log4NetLevel { Debug, Error, ERROR }

    public static class NovelLog
    {
        public static void WriteLog(Log4NetLevel level, string station, string module, string format, params object[] args)
        {
            Trace.WriteLine($"{level} [{station}] {module}: {string.Format(format, args)}");
        }
    }
}

namespace NovelImageInterface
{
    public enum eImageChangedEventType { eSPECTScanScopeAdded, eScanScopeChanged }

    public interface INovelGeneralImageController
    {
    }

    public interface INovelGeneralImageViewController
    {
    }
}
