using DevExpress.XtraRichEdit;
using System;

namespace TM3SharedData
{
    /// <summary>
    /// Class to establish document font constraints for RichEditControl.
    /// </summary>
    public static class SetFontConstraint
    {
        #region Public Static Methods

        /// <summary>
        /// This method sets the default character font of the RichEditControl document to Consolas, size 10,
        /// and sets it again on the whole document each time one is loaded.
        /// </summary>
        /// <param name="rec">The RichEditControl to apply the constraint on.</param>
        public static void Set(RichEditControl rec)
        {
            rec.DocumentLoaded += rec_DocumentLoaded;
            // Sets only the document's default character properties, so text that carries its own
            // explicit formatting keeps its font until a load applies the font to the whole document.
            var defaultCharacterProperties = rec.Document.DefaultCharacterProperties;
            defaultCharacterProperties.FontName = "Consolas";
            defaultCharacterProperties.FontSize = 10;
        }

        #endregion Public Static Methods

        #region Private Static Methods

        /// <summary>
        /// Handler for the RichEditControl.DocumentLoaded event.
        /// This method explicitly sets the font on the whole document to Consolas, size 10.
        /// </summary>
        private static void rec_DocumentLoaded(object sender, EventArgs e)
        {
            // Nothing to format without a sender control.
            if (sender == null)
            {
                return;
            }

            // A sender that is not a RichEditControl throws here and is swallowed, leaving the
            // document unchanged.
            try
            {
                var recDocSender = (RichEditControl)sender;
                if (recDocSender == null)
                {
                    return;
                }

                // Applies the font to the whole document range, overriding formatting that the
                // loaded content brought with it.
                var docCharPropController = recDocSender.Document.BeginUpdateCharacters(recDocSender.Document.Range);
                docCharPropController.FontName = "Consolas";
                docCharPropController.FontSize = 10;
            }
            catch (InvalidCastException) { }
        }

        #endregion Private Static Methods
    }
}
