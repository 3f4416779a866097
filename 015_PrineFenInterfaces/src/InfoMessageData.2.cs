namespace PrineFen.Interfaces
{
    public struct InfoMessageData
    {
        public string Message { get; set; }
        public EInfoMessageType Type { get; set; }
        public string MessageDetails { get; set; }
    }
}
