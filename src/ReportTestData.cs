/*
 * Carries one test report's values as display strings, a nozzle grid and a DataTable, and
 * duplicates them through Clone. Clone routes to a private copy constructor that copies the nozzle
 * array and the table, so later edits to either stay with one object.
 */
using System;
using System.Data;

namespace JaldaTix {

  public class ReportTestData : ICloneable
  {


    #region constructors

    public ReportTestData()
    {
    }

    #endregion constuctors

    #region properties

    public bool BlankRequest { get; set; }
    public string BucketCapacityPractical { get; set; }
    public string BucketCapacityTheoretical { get; set; }
    public string BucketSize { get; set; }
    public string CatchSize { get; set; }
    public string CheckedBy { get; set; }
    public string DateOfTest { get; set; }
    public string Model { get; set; }
    public string[,] Nozzles { get; set; }
    public string SerialNumber { get; set; }
    public DataTable TableData { get; set; }
    public string TipsTheoretical { get; set; }
    public string Tolerances { get; set; }


    #endregion properties

    #region ICloneable

    /// <summary>
    /// Every field except CheckedBy and DateOfTest must be non-null, since each is dereferenced
    /// directly. String.Clone returns the same instance, which does no harm because strings are
    /// immutable.
    /// </summary>
    private ReportTestData(ReportTestData cloneOf)
    {
      SerialNumber = (string)cloneOf.SerialNumber.Clone();
      Model = (string)cloneOf.Model.Clone();
      CatchSize = (string)cloneOf.CatchSize.Clone();
      BucketSize = (string)cloneOf.BucketSize.Clone();
      // The nozzle array is copied, so edits to its cells stay in one object.
      Nozzles = (string[,])cloneOf.Nozzles.Clone();
      BucketCapacityTheoretical = (string)cloneOf.BucketCapacityTheoretical.Clone();
      BucketCapacityPractical = (string)cloneOf.BucketCapacityPractical.Clone();
      TipsTheoretical = (string)cloneOf.TipsTheoretical.Clone();
      Tolerances = (string)cloneOf.Tolerances.Clone();
      // DataTable.Copy duplicates both schema and rows, so the clone's table is independent.
      TableData = cloneOf.TableData.Copy();
      BlankRequest = cloneOf.BlankRequest;

      // A null CheckedBy or DateOfTest throws on Clone; the exception is caught here and the copy
      // gets an empty string instead.
      try {
        CheckedBy = (string)cloneOf.CheckedBy.Clone();
      } catch (Exception) {
        CheckedBy = "";
      }

      try {
        DateOfTest = (string)cloneOf.DateOfTest.Clone();
      } catch (Exception) {
        DateOfTest = "";
      }

    }

    public virtual object Clone()
    {
      return new ReportTestData(this);
    }

    #endregion ICloneable

  }


} // namespace
