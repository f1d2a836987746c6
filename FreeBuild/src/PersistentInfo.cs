/*
 * Stores the id of the last changelist picked for building as XML, so the monitor resumes after
 * that id on its next run.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace FreeBuild
{
    public class PersistentInfo
    {
        /// <summary>
        /// A public field, so XmlSerializer writes and reads it. The default 0 makes every positive
        /// changelist id count as new.
        /// </summary>
        public int m_LatestChangelistBuilt;

        public PersistentInfo() 
        {
            m_LatestChangelistBuilt = 0;
        }

        public void SaveToFile(string _filename)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(PersistentInfo));
            using (StreamWriter file = new StreamWriter(_filename)) {
                serializer.Serialize(file, this);
            }
        }

        public static PersistentInfo LoadFromFile(string _filename)
        {
            // A missing file means nothing has been built yet.
            if (!File.Exists(_filename))
                return new PersistentInfo();

            XmlSerializer serializer = new XmlSerializer(typeof(PersistentInfo));
            // DTD processing is refused and no external resolver is used while reading the file.
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (StreamReader file = new StreamReader(_filename))
            using (XmlReader reader = XmlReader.Create(file, settings)) {
                return (PersistentInfo)serializer.Deserialize(reader);
            }

        }
    }
}
