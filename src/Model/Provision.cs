/*
 * Gathers device details when an instance is constructed and renders them as a flat provision XML
 * string. Manufacturer and product name come from DeviceStatus, and the uuid comes from the
 * DeviceUniqueId extended property when it can be read. Client version, machine id and mac are
 * empty, and the client type is the constant "0". toXml appends the stored values between fixed
 * tags in a fixed order.
 */
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Microsoft.Phone.Info;

namespace FenbeTec.Model
{
    public class Provision
    {
        private const string _clienttype="0";
        private string _clientversion;
        private string _manufacturer;
        private string _productname;
        private string _machineid;
        private string _uuid;
        private string _mac;

        public Provision()
        {
            _clientversion = "";
            _manufacturer = Microsoft.Phone.Info.DeviceStatus.DeviceManufacturer;
            _productname = Microsoft.Phone.Info.DeviceStatus.DeviceName;
            _machineid = "";
            object id;
            // When TryGetValue returns false, the uuid becomes an empty string, so the uuid
            // element is still written, just empty.
            if (DeviceExtendedProperties.TryGetValue("DeviceUniqueId", out id))
            {
                this._uuid = id.ToString();
            }
            else
            {
                this._uuid = "";
            }
            _mac = "";
        }

        public string toXml()
        {
            StringBuilder strB=new StringBuilder();
            // Tags are emitted in a fixed order: clienttype, clientversion, manufacturer,
            // productname, machineid, uuid, mac. Each value is appended between its tags as it
            // stands.
            strB.Append("<provision>")
            .Append("<clienttype>")
            .Append(_clienttype)
            .Append("</clienttype>")
                .Append("<clientversion>")
                .Append(_clientversion)
                .Append("</clientversion>")
                .Append("<manufacturer>")
                .Append(_manufacturer)
                .Append("</manufacturer>")
                .Append("<productname>")
                .Append(_productname)
                .Append("</productname>")
                .Append("<machineid>")
                .Append(_machineid)
                .Append("</machineid>")
                .Append("<uuid>")
                .Append(_uuid)
                .Append("</uuid>")
                .Append("<mac>")
                .Append(_mac)
                .Append("</mac>")
                .Append("</provision>");

            return strB.ToString();
        }

    }
}
