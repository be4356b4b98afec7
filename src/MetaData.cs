/*
 * Public value struct of counters, time stamps, input states and signed quad step counts; as a C#
 * struct its layout is sequential, so field order sets memory order.
 */
namespace ZendaDex.Api
{
    public struct MetaData
    {
        public uint StartTriggerNb;
        public uint DataTriggerNb;
        public uint ProfileNb;
        public ulong TimeStamp;
        public ulong TimeStampSequence;
        public uint Input_0_State;
        public uint Input_1_State;
        public int QuadStepCountFiltered;
        public int QuadStepCountRaw;
        public uint TriggerOverflow;
        public uint OutputStatus;
        public uint DataTriggerOverflowCnt;
        public uint ExposureTime;
    };
}
