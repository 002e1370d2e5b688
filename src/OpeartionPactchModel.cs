namespace Rendator
{
    /// <summary>
    /// Body that resets a scheduled maintenance: the service done now, at this reading and these
    /// engine hours.
    /// </summary>
    public class OpeartionPactchModel
    {
        public string Date { get; set; }

        public string Reading { get; set; }

        public string EngineHours { get; set; }
    }
}
