/*
 * Dispatches DataSet requests on the lower-cased name of the first table, to a listing upsert, a
 * region lookup or a search on static IndexManager methods. Region and search both add a one-row
 * "address" table built from GetRegion. Exceptions go to StatUtil, which builds the error DataSet.
 */
using System;
using System.Collections.Generic;

namespace NCIndex
{
      public class NCIndex : NCKO.INCIndex
    {

          /// <summary>
          /// Returns null when the set has no tables or the first table's name matches no case. A
          /// missing row or cell throws and so takes the error path.
          /// </summary>
          public System.Data.DataSet GetServiceData(System.Data.DataSet param)
          {
              try
              {

                  if (param.Tables.Count == 0) { return null; }

                  string TableName = param.Tables[0].TableName.ToLower();
                  switch (TableName)
                  {
                      case "upsertlisting":
                          IndexManager.AddOrUpdateItem("listing", param.Tables[0].Rows[0][0].ToString());
                          return NCKO.StatUtil.OKDataset();

                      case "region":

                          string q = param.Tables[0].Rows[0][0].ToString();
                          string dbg = null;
                          string bestString, bestID;
                          // q and dbg are passed by ref, so the row reports them as GetRegion left
                          // them rather than as they were sent.
                          IndexManager.GetRegion(ref q, ref dbg, out bestID, out bestString);
                          System.Data.DataSet regionResult = new System.Data.DataSet();
                          System.Data.DataTable address = new System.Data.DataTable("address");
                          address.Columns.Add("bestid"); address.Columns.Add("besttext"); address.Columns.Add("q"); address.Columns.Add("dbg");
                          address.Rows.Add(new object[] { bestID, bestString, q, dbg });
                          regionResult.Tables.Add(address);
                          return regionResult;
                      case "search":

                          Dictionary<string, string> dict = new Dictionary<string, string>();
                          string NotIn = "", StateRestrict = "";
                          var pos = 1;
                          var rows = 25;
                          if (param.Tables.Count > 1)
                          {
                              // Each row of the second table gives a key and value from its first
                              // two cells; on a repeated key the first value is kept.
                              foreach (System.Data.DataRow dr in param.Tables[1].Rows)
                              {
                                  if (!dict.ContainsKey(dr[0].ToString())) { dict.Add(dr[0].ToString(), dr[1].ToString()); }
                              }
                              // Paging and filters are read only when a third table exists, which
                              // needs the second too; otherwise pos 1, rows 25 and empty filters
                              // apply. Non-numeric values make int.Parse throw.
                              if (param.Tables.Count > 2)
                              {
                                  pos = int.Parse(param.Tables[2].Rows[0][0].ToString());
                                  rows = int.Parse(param.Tables[2].Rows[0][1].ToString());
                                  NotIn = param.Tables[2].Rows[0][2].ToString();
                                  StateRestrict = param.Tables[2].Rows[0][3].ToString();
                              }
                          }
                          System.Data.DataSet result = IndexManager.Search(param.Tables[0].Rows[0][0].ToString(), param.Tables[0].Rows[0][1].ToString(), dict, NotIn, StateRestrict, pos, rows);
                          // q, dbg and address come from the region section, since switch sections
                          // share one scope. The lookup text is the second cell, also Search's
                          // second argument.
                          q = param.Tables[0].Rows[0][1].ToString();
                          dbg = null;
                          IndexManager.GetRegion(ref q, ref dbg, out bestID, out bestString);
                          address = new System.Data.DataTable("address");
                          address.Columns.Add("bestid"); address.Columns.Add("besttext"); address.Columns.Add("q"); address.Columns.Add("dbg");
                          address.Rows.Add(new object[] { bestID, bestString, q, dbg });
                          result.Tables.Add(address);
                          return result;

                  }
              }
              catch (Exception e)
              {
                  NCKO.StatUtil.HandleException(e);
                  return NCKO.StatUtil.ErrorDataset(e);
              }
              return null;
          }
        public void DoNothing() { }

    }
}
