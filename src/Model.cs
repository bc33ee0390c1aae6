/*
 * Defines the serializable records that describe a model: bucket sizes, catch sizes, tolerance
 * bands, and the models and groups that hold them. A Model keeps a list of buckets and a default
 * bucket. ToSelectModel turns a Model into a SelectModel that carries one chosen bucket plus a
 * serial. Each comparable type orders itself by one or two keys so lists of it can be sorted. The
 * Clone methods of Model and SelectModel hand over the same CatchSize, bucket and tolerance
 * objects rather than new ones.
 */
using System;
using System.Collections.Generic;

namespace JaldaTix {

  public enum UnitsType
  {
    millimeters,
    inches
  }

  #region class BucketClass

  [Serializable()]
  public class BucketClass : IComparable<BucketClass>
  {

    public float PracticalCapacity { get; set; }
    public float BucketSize { get; set; }
    public float TheoreticalCapacity { get; set; }
    public float TheoreticalTips { get; set; }
    public UnitsType Units { get; set; }

    /// <summary>
    /// Orders by the BucketSize number alone, so Units plays no part: a size of 5 sorts before a
    /// size of 8 whether either is in millimeters or inches.
    /// </summary>
    public int CompareTo(BucketClass b)
    {
      return this.BucketSize.CompareTo(b.BucketSize);
    }

    /// <summary>
    /// Gives the size, a space, then "mm" for millimeters or a double quote for inches, so 2.5 in
    /// inches prints as 2.5 followed by a space and a double quote.
    /// </summary>
    public override string ToString()
    {
      string result = this.BucketSize.ToString() + " ";
      if (Units == UnitsType.millimeters) {
        result += "mm";
      } else {
        result += "\"";
      }
      return result;
    }

  }

  #endregion class Bucket

  #region class CatchSizeClass

  [Serializable()]
  public class CatchSizeClass
  {
    public CatchSizeClass()
    {
    }

    public CatchSizeClass(float diameter, UnitsType units)
    {
      Units = units;
      Diameter = diameter;
    }

    public UnitsType Units { get; set; }
    public float Diameter { get; set; }

    public override string ToString()
    {
      string result = this.Diameter.ToString() + " ";
      if (Units == UnitsType.millimeters) {
        result += "mm";
      } else {
        result += "\"";
      }
      return result;
    }

  }

  #endregion class CatchSizeClass

  #region class Model

  [Serializable()]
  public class Model : IComparable<Model>, ICloneable
  {

    public Model()
    {
      // Creates a millimeter catch size so CatchSize is never null on a freshly built model.
      CatchSize = new CatchSizeClass();
      CatchSize.Units = UnitsType.millimeters;
    }

    public List<BucketClass> Buckets = new List<BucketClass>();

    public CatchSizeClass CatchSize { get; set; }

    public BucketClass DefaultBucket { get; set; }

    public string Name { get; set; }

    public List<TolerancePoint> Tolerances = new List<TolerancePoint>();

    /// <summary>
    /// The copy shares this model's CatchSize object and Tolerances list, so edits through one show
    /// in the other. Buckets starts empty and DefaultBucket starts null in the copy.
    /// </summary>
    public object Clone()
    {
      return new Model {
        CatchSize = this.CatchSize,
        Name = this.Name,
        Tolerances = this.Tolerances
      };
    }

    /// <summary>
    /// Sorts by Name first, then by catch-size units, with millimeters before inches as declared in
    /// UnitsType. Both models need a non-null Name and CatchSize.
    /// </summary>
    public int CompareTo(Model b)
    {
      int result = this.Name.CompareTo(b.Name);
      if (result == 0) {
        result = this.CatchSize.Units.CompareTo(b.CatchSize.Units);
      }

      return result;
    }

    /// <summary>
    /// The object initializer runs after the SelectModel constructor, so an unset DefaultBucket
    /// replaces the constructor's default bucket with null. Serial stays unset.
    /// </summary>
    public SelectModel ToSelectModel()
    {
      return new SelectModel {
        Bucket = this.DefaultBucket,
        CatchSize = this.CatchSize,
        Name = this.Name,
        Tolerances = this.Tolerances
      };
    }

  }

  #endregion class Model

  #region class ModelGroup

  public class ModelGroup
  {

    public ModelGroup()
    {
    }

    public Model DefaultModel { get; set; }

    public List<Model> Models = new List<Model>();

  }

  #endregion class ModelGroup

  #region class SelectModel

  [Serializable()]
  public class SelectModel : IComparable<SelectModel>, ICloneable
  {
    /// <summary>
    /// Creates a millimeter bucket and catch size so both are non-null until an initializer or
    /// setter replaces them.
    /// </summary>
    public SelectModel()
    {
      Bucket = new BucketClass();
      Bucket.Units = UnitsType.millimeters;
      CatchSize = new CatchSizeClass();
      CatchSize.Units = UnitsType.millimeters;
    }

    public BucketClass Bucket { get; set; }

    public CatchSizeClass CatchSize { get; set; }

    public string Name { get; set; }

    public List<TolerancePoint> Tolerances = new List<TolerancePoint>();

    public string Serial { get; set; }

    /// <summary>
    /// Like Model.Clone, the copy points at the same Bucket, CatchSize and Tolerances objects.
    /// </summary>
    public object Clone()
    {
      return new SelectModel {
        Bucket = this.Bucket,
        CatchSize = this.CatchSize,
        Name = this.Name,
        Serial = this.Serial,
        Tolerances = this.Tolerances
      };
    }

    public int CompareTo(SelectModel b)
    {
      int result = this.Name.CompareTo(b.Name);
      if (result == 0) {
        result = this.CatchSize.Units.CompareTo(b.CatchSize.Units);
      }

      return result;
    }

  }

  #endregion class SelectModel


  #region class TolerancePoint

  [Serializable()]
  public class TolerancePoint : IComparable<TolerancePoint>, ICloneable
  {

    public float Lower { get; set; }

    public float Tolerance { get; set; }

    public float Upper { get; set; }

    /// <summary>
    /// All three fields are floats, so the copy shares nothing with the original.
    /// </summary>
    public object Clone()
    {
      return new TolerancePoint {
        Lower = this.Lower,
        Tolerance = this.Tolerance,
        Upper = this.Upper
      };
    }

    /// <summary>
    /// Orders by Lower and breaks ties with Upper, ignoring Tolerance, so the bands 1-8, 2-3 and
    /// 1-5 sort as 1-5, 1-8, 2-3.
    /// </summary>
    public int CompareTo(TolerancePoint b)
    {
      int result = this.Lower.CompareTo(b.Lower);
      if (result == 0) {
        result = this.Upper.CompareTo(b.Upper);
      }

      return result;
    }

  }

  #endregion class TolerancePoint

} // namespace
