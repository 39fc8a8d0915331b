using System.ServiceModel;

namespace BRARARIO.Common
{
    /// <summary>
    /// The binding the HIS platform client is built with: plain HTTP, SOAP 1.1, sized so a whole
    /// reply fits in its one string.
    /// </summary>
    public static class ConfigBinding
    {
        public static BasicHttpBinding BasicHttpBinding
        {
            get
            {
                BasicHttpBinding Binding = new BasicHttpBinding(BasicHttpSecurityMode.None);
                Binding.MaxReceivedMessageSize = int.MaxValue;
                Binding.MaxBufferSize = int.MaxValue;
                Binding.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                return Binding;
            }
        }
    }
}
