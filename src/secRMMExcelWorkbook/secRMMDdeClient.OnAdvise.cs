using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace secRMMExcelWorkbook
{
    partial class secRMMDdeClient
    {
        /// <summary>
        /// Each advise from the dashboard carries one parsed event (a [Serializable]
        /// secRMMParsing.secRMMEventBaseClass, binary serialized). It becomes the next row of the sheet.
        /// </summary>
        void OnAdvise(object sender, NDde.Client.DdeAdviseEventArgs args)
        {
            using (MemoryStream l_MemoryStream = new MemoryStream(args.Data))
            {
                m_secRMMExcelSheet.AddSecRMMDataRow((secRMMParsing.secRMMEventInterface)new BinaryFormatter().Deserialize(l_MemoryStream));
            }
        }
    }
}
