/*
 * Excel validation contract over int-keyed maps of string-keyed values, returning ints.
 */
using System.Collections.Generic;

namespace Caltevel.Core.Excel
{
    public interface IManager
    {
        List<int> ValidateExcel(Dictionary<int, Dictionary<string, object>> excelTracker);
    }
}
