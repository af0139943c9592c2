/*
 * Four members with implicit values 0 through 3, in order.
 */
using System;

namespace Analitico.Models
{
    public enum TdcApi { DataTable, String, Int, DataSet };
}
