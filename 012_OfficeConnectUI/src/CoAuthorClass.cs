namespace OfficeConnectUI
{
    /// <summary>
    /// Pairs a co-author's connector with a time stamp.
    /// </summary>
    public class CoAuthorClass
    {
        public Connector Connector { get; set; }
        public int TimeStamp { get; set; }

        /// <summary>
        /// Holds a co-author's connector together with its time stamp
        /// </summary>
        /// <param name="pobjConnector"></param>
        /// <param name="pstrTimeStamp"></param>
        public CoAuthorClass(Connector pobjConnector, int pstrTimeStamp)
        {
            this.Connector = pobjConnector;
            TimeStamp = pstrTimeStamp;
        }
    }
}
