using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using System.Collections.Generic;
using System.Data;

namespace TM3SharedData
{
    /// <summary>
    /// Static helpers that read rows through the grid's DefaultView; each needs that view to be a
    /// GridView.
    /// </summary>
    public static class GridHelper
    {
        /// <summary>
        /// Returns all data rows from a DevExpress data grid control
        /// </summary>
        public static List<DataRow> getDataRows( GridControl gc )
        {
            // A null result means no usable GridView, while an empty list means the view had no
            // data rows.
            if ( gc == null || gc.DefaultView == null )
            {
                return null;
            }

            List<DataRow> dataRows = new List<DataRow>();
            GridView gridView = gc.DefaultView as GridView;

            if ( gridView == null )
            {
                return null;
            }

            for ( int i = 0 ; i < gridView.DataRowCount ; ++i )
            {
                // Data row handles run from zero to DataRowCount - 1, grouped or not; group rows
                // and the special handles are negative and never match a loop index.
                if ( !gridView.IsGroupRow( i ) &&
                     !gridView.IsFilterRow( i ) &&
                     GridControl.NewItemRowHandle != i &&
                     GridControl.InvalidRowHandle != i &&
                     GridControl.AutoFilterRowHandle != i )
                {
                    dataRows.Add( gridView.GetDataRow( i ) );
                }
            }

            return dataRows;
        }

        /// <summary>
        /// Returns the data row which is focused in the Data Grid.
        /// </summary>
        public static DataRow getFocusedRow( GridControl gc )
        {
            DataRow dataRow = null;

            if ( gc == null || gc.DefaultView == null )
            {
                return dataRow;
            }

            GridView gridView = gc.DefaultView as GridView;

            if ( gridView == null )
            {
                return dataRow;
            }

            dataRow = gridView.GetFocusedDataRow();

            return dataRow;
        }

        public static bool isFocusedRowNewRow( GridControl gc )
        {
            // Unlike the helpers above, this casts directly, so a null control or a non-GridView
            // view throws.
            return GridControl.NewItemRowHandle == ( ( GridView ) gc.DefaultView ).FocusedRowHandle;
        }
    }
}
