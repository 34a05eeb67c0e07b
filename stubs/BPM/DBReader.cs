// Stands in for the BPM server's SDK: BPM.DBReader, the members that the plug-in calls.
using System;
using System.Data;

namespace BPM
{
    public class DBReader
    {
        private IDataReader _reader;

        public DBReader(IDataReader reader)
        {
            _reader = reader;
        }

        public bool Read()
        {
            return _reader.Read();
        }

        /// 列的文本值，NULL为空串
        public string ReadString(string column)
        {
            return ReadString(_reader.GetOrdinal(column));
        }

        public string ReadString(int ordinal)
        {
            return _reader.IsDBNull(ordinal) ? "" : Convert.ToString(_reader.GetValue(ordinal));
        }
    }
}
