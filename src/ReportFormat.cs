/*
 * Holds page layout and letterhead settings for a report as plain properties, with BlankRequest
 * set false on construction and all others left at their defaults.
 */
namespace JaldaTix {
  #region ReportFormat

  public class ReportFormat
  {
    public ReportFormat()
    {
      BlankRequest = false;
    }

    public bool BlankRequest { get; set; }
    public string LetterheadImagePath { get; set; }
    public System.Drawing.Font LetterheadTextFont { get; set; }
    public string LetterheadTextValue { get; set; }
    public object Output { get; set; }
    public System.Drawing.Printing.PageSettings PageLayoutSettings { get; set; }
    public bool UseImageLetterhead { get; set; }

  }

  #endregion ReportFormat


} // namespace
