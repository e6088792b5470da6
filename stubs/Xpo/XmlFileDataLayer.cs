// Stand-in for the XPO data store, written for WINAPP from how the project calls XPO; not the
// vendor's code. It keeps every stored object in memory and writes them all to the XML file that
// the connection string names ("XpoProvider=XmlDataSet;Data Source=<file>") on each flush.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DevExpress.Xpo.DB
{
    public class XmlFileDataLayer : IDataLayer
    {
        readonly Dictionary<string, Dictionary<string, DataRecord>> records = new Dictionary<string, Dictionary<string, DataRecord>>();
        readonly Dictionary<string, string> moduleVersions = new Dictionary<string, string>();

        public XmlFileDataLayer(string connectionString)
        {
            foreach (string part in connectionString.Split(';'))
            {
                int equals = part.IndexOf('=');
                if (equals > 0 && part.Substring(0, equals).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                    FileName = Path.GetFullPath(part.Substring(equals + 1).Trim());
            }
            if (FileName == null) throw new ArgumentException("The connection string names no Data Source: " + connectionString);
            if (!File.Exists(FileName)) return;
            XElement root = XElement.Load(FileName);
            foreach (XElement module in root.Elements("Module"))
                moduleVersions[(string)module.Attribute("name")] = (string)module.Attribute("version");
            foreach (XElement element in root.Elements("Object"))
            {
                DataRecord record = new DataRecord { TypeName = (string)element.Attribute("type"), Key = (string)element.Attribute("key") };
                foreach (XElement value in element.Elements("Value")) record.Values[(string)value.Attribute("name")] = value.Value;
                foreach (XElement link in element.Elements("Links"))
                    record.Links[(string)link.Attribute("name")] = link.Elements("Ref").Select(r => r.Value).ToList();
                PutRecord(record);
            }
        }

        public string FileName { get; private set; }
        public IDictionary<string, string> ModuleVersions { get { return moduleVersions; } }
        public IEnumerable<string> TypeNames { get { return records.Keys; } }

        public IEnumerable<DataRecord> GetRecords(string typeName)
        {
            Dictionary<string, DataRecord> ofType;
            return records.TryGetValue(typeName, out ofType) ? ofType.Values : Enumerable.Empty<DataRecord>();
        }

        public DataRecord FindRecord(string typeName, string key)
        {
            Dictionary<string, DataRecord> ofType;
            DataRecord record;
            return records.TryGetValue(typeName, out ofType) && ofType.TryGetValue(key, out record) ? record : null;
        }

        public void PutRecord(DataRecord record)
        {
            Dictionary<string, DataRecord> ofType;
            if (!records.TryGetValue(record.TypeName, out ofType))
            {
                ofType = new Dictionary<string, DataRecord>();
                records[record.TypeName] = ofType;
            }
            ofType[record.Key] = record;
        }

        public void RemoveRecord(string typeName, string key)
        {
            Dictionary<string, DataRecord> ofType;
            if (records.TryGetValue(typeName, out ofType)) ofType.Remove(key);
        }

        public void Flush()
        {
            XElement root = new XElement("Data",
                moduleVersions.Select(m => new XElement("Module", new XAttribute("name", m.Key), new XAttribute("version", m.Value))),
                records.Values.SelectMany(r => r.Values).Select(r => new XElement("Object",
                    new XAttribute("type", r.TypeName), new XAttribute("key", r.Key),
                    r.Values.Select(v => new XElement("Value", new XAttribute("name", v.Key), v.Value)),
                    r.Links.Select(l => new XElement("Links", new XAttribute("name", l.Key), l.Value.Select(k => new XElement("Ref", k)))))));
            string temporary = FileName + ".tmp";
            root.Save(temporary);
            if (File.Exists(FileName)) File.Delete(FileName);
            File.Move(temporary, FileName);
        }
    }
}
