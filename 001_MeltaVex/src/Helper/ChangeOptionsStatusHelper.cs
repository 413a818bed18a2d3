/*
 * Serializes the print options (copy count plus color and duplex strings) to JSON with the
 * data-contract serializer. It then stores that text on the given file as a change-options status.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using MeltaVex.Domain;

namespace MeltaVex.Helper
{
    public struct OptionsDescription
    {
        public int Copies { get; set; }
        public string Color { get; set; }
        public string Duplex { get; set; }
    }

    public static class ChangeOptionsStatusHelper
    {

        /// <summary>
        /// пишем в файл статус о смене настроек печати
        /// </summary>
        public static void Save(FwFile file, OptionsDescription opt)
        {
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(OptionsDescription));

            using (MemoryStream ms = new MemoryStream())
            {
                ser.WriteObject(ms, opt);
                // The serializer writes UTF-8 bytes into the memory stream, so decoding
                // ms.ToArray() gives the JSON string that SaveStatus stores under the CHANGE_OPT
                // status type.
                file.SaveStatus(StatusType.CHANGE_OPT, 0, Encoding.UTF8.GetString(ms.ToArray()));
            }

        }

    }
}
