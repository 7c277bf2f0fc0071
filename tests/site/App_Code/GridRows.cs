using System.Collections.Generic;

/// <summary>
/// The select method of Ods.aspx's ObjectDataSource: the rows of one page of 95.
/// </summary>
public class GridRows
{
    public List<string> Select(int pageIndex)
    {
        var rows = new List<string>();
        for (int i = (pageIndex - 1) * 10; i < pageIndex * 10 && i < 95; i++)
        {
            rows.Add("Item " + (i + 1));
        }
        return rows;
    }
}
