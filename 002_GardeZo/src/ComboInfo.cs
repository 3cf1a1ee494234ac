/*
 * Wraps one combo list entry, keeping two descriptions and two IDs. ToString picks the text the
 * editor shows, chosen by ReturnStringType.
 */
using DevExpress;

public class ComboInfo 
{

    public string Description;
    public string DescriptionExt;

    public int RowID;
    public int DisplayID;
    public int ReturnStringType = 1;

    public ComboInfo(string strDescription, string strDescriptionExt, int intRowID, int intDisplayID, int intReturnStringType) 
    { 
        Description = strDescription;
        DescriptionExt = strDescriptionExt;
        RowID = intRowID;
        DisplayID = intDisplayID;
        ReturnStringType = intReturnStringType;

    }



    public override string ToString()
    {
        // 1 gives Description, 2 gives DescriptionExt, 3 gives "Description - DescriptionExt" and
        // 4 gives the reverse. Any other value falls back to Description: with 3, "Cash" and "CSH"
        // show "Cash - CSH".
        switch (ReturnStringType)
        {
            case 1:
                return Description;
            case 2:
                return DescriptionExt; 
            case 3:
                return Description + " - " + DescriptionExt; 
            case 4:
                return DescriptionExt + " - " + Description;
            default:
                return Description;
        }
    }
}
