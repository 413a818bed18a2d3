using System.ServiceModel.Channels;

namespace TextAndMtom
{
    /// <summary>
    /// Message encoding put in place of the bindings' own; so far it encodes text only.
    /// </summary>
    public class TextOrMtomEncodingBindingElement : MessageEncodingBindingElement
    {
        public override MessageVersion MessageVersion { get; set; } = MessageVersion.Soap11;

        public override MessageEncoderFactory CreateMessageEncoderFactory()
        {
            return new TextMessageEncodingBindingElement(MessageVersion, System.Text.Encoding.UTF8).CreateMessageEncoderFactory();
        }

        public override BindingElement Clone()
        {
            return new TextOrMtomEncodingBindingElement { MessageVersion = MessageVersion };
        }
    }
}
