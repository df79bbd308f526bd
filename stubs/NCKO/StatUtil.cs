// Stands in for the maker's NCKO library: the status and error datasets NCIndex answers with.
using System;

namespace NCKO
{
    public static class StatUtil
    {
        public static System.Data.DataSet OKDataset()
        {
            return OneCell("status", "OK");
        }

        public static System.Data.DataSet ErrorDataset(Exception e)
        {
            return OneCell("error", e.Message);
        }

        public static void HandleException(Exception e)
        {
            Console.Error.WriteLine(e);
        }

        static System.Data.DataSet OneCell(string name, string value)
        {
            System.Data.DataSet ds = new System.Data.DataSet();
            ds.Tables.Add(name).Columns.Add(name);
            ds.Tables[0].Rows.Add(value);
            return ds;
        }
    }
}
