/*
 * Reads and writes a group of models as XML, where each model carries a name, a catch size, a list
 * of tolerance points and a list of buckets. LoadFile walks the root's Model elements and hands
 * each one's children to Load_Model, which dispatches to one reader per section. SaveFile mirrors
 * this through Save_Model and its helpers, so the element names written match those read back.
 * Numbers are parsed with Convert.ToSingle and written with ToString, both using the current
 * culture. A "Default" attribute equal to "true" marks the default model or bucket.
 */
using System;
using System.Xml;
using System.IO;

namespace JaldaTix
{
	public static class XmlHandler
	{
		/// <summary>
		/// Builds a ModelGroup from the file, adding models in document order. When several models
		/// are marked default, the last one read wins.
		/// </summary>
		public static ModelGroup LoadFile(string xmlFile)
		{
			ModelGroup AModelGroup = new ModelGroup();
			XmlDocument doc = new XmlDocument();

			// A missing file yields an empty group with no default model rather than an error.
			if (File.Exists(xmlFile))
			{
				doc.Load(xmlFile);
				XmlNodeList rootList = doc.DocumentElement.ChildNodes;

				foreach (XmlNode node in rootList)
				{
					// The cast requires every child of the root to be an element; only those named
					// Model are read.
					XmlElement el = (XmlElement)node;
					if (el.Name == "Model")
					{
						Model aModel = new Model();
						aModel = Load_Model(aModel, el.ChildNodes);

						//default?
						AModelGroup.Models.Add(aModel);
						// The model is added to the list before its default flag is checked, so a
						// default model is always also in Models.
						if (el.HasAttributes)
							if (el.Attributes["Default"] != null)
								if (el.Attributes["Default"].Value == "true")
								{
									AModelGroup.DefaultModel = aModel;
								}
					}
				}

			}
			return AModelGroup;
		}

		/// <summary>
		/// Fills mdl from a Model element's children: its text content becomes the name, and the
		/// Buckets, Catch and Tolerances elements fill the rest. Elements with other names are
		/// ignored.
		/// </summary>
		private static Model Load_Model(Model mdl, XmlNodeList list)
		{

			foreach (XmlNode node in list)
			{
				// Mixed content: the model name is a bare text node beside the child elements,
				// which is where Save_Model writes it.
				if (node.NodeType == XmlNodeType.Text)
				{
					mdl.Name = ((XmlText)node).Value.Trim();

				}
				else if (node.NodeType == XmlNodeType.Element)
				{
					XmlElement el = (XmlElement)node;
					switch (el.Name)
					{
						// Any child element of Buckets is read as a bucket, whatever its name.
						case "Buckets":

							foreach (XmlNode subnode in el.ChildNodes)
							{
								if (subnode.NodeType == XmlNodeType.Element)
								{
									XmlElement el2 = (XmlElement)subnode;
									BucketClass aBucket = Load_Buckets(subnode.ChildNodes);
									mdl.Buckets.Add(aBucket);
									// When several buckets are marked default, the last one wins.
									if (el2.HasAttributes)
										if (el2.Attributes["Default"] != null)
											if (el2.Attributes["Default"].Value == "true")
											{
												mdl.DefaultBucket = aBucket;
											}
								}
							}

							break;

						case "Catch":

							mdl.CatchSize = Load_CatchSize(el.ChildNodes);

							break;

						case "Tolerances":

							// Only elements named Tolerance are read here; other nodes are
							// skipped.
							foreach (XmlNode subnode in el.ChildNodes)
								if (subnode.Name == "Tolerance")
									if (subnode.NodeType == XmlNodeType.Element)
									{
										mdl.Tolerances.Add(Load_Tolerance(subnode.ChildNodes));
									}

							break;
					}
				}
			}
			return mdl;
		}

		/// <summary>
		/// Reads one bucket's fields by element name, in any order. A field whose element is absent
		/// keeps BucketClass's own initial value.
		/// </summary>
		private static BucketClass Load_Buckets(XmlNodeList list)
		{
			BucketClass aBucket = new BucketClass();

			foreach (XmlNode node in list)
			{
				if (node.NodeType == XmlNodeType.Element)
				{
					XmlElement el = (XmlElement)node;
					switch (el.Name)
					{
						case "PracticalCapacity":
							// Text that is not a number gives NaN instead of aborting the whole
							// load.
							try { aBucket.PracticalCapacity = Convert.ToSingle(el.InnerText); }
							catch (FormatException FormatE) { aBucket.PracticalCapacity = float.NaN; }
							break;

						case "TheoreticalCapacity":
							try { aBucket.TheoreticalCapacity = Convert.ToSingle(el.InnerText); }
							catch (FormatException FormatE) { aBucket.TheoreticalCapacity = float.NaN; }
							break;

						case "TheoreticalTips":
							try { aBucket.TheoreticalTips = Convert.ToSingle(el.InnerText); }
							catch (FormatException FormatE) { aBucket.TheoreticalTips = float.NaN; }
							break;
						// Only the exact trimmed text "mm" means millimeters; any other text,
						// including empty text, gives inches.
						case "Units":

							if (el.InnerText.Trim() == "mm")
								aBucket.Units = UnitsType.millimeters;
							else
								aBucket.Units = UnitsType.inches;

							break;

						case "Value":

							try { aBucket.BucketSize = Convert.ToSingle(el.InnerText); }
							catch (FormatException FormatE) { aBucket.BucketSize = float.NaN; }
							break;
					}
				}
			}

			return aBucket;
		}

		/// <summary>
		/// Reads the catch diameter and units with the same rules as a bucket: NaN for text that is
		/// not a number, and inches unless the text is "mm".
		/// </summary>
		private static CatchSizeClass Load_CatchSize(XmlNodeList list)
		{
			CatchSizeClass aCatchSize = new CatchSizeClass();

			foreach (XmlNode node in list)
			{
				if (node.NodeType == XmlNodeType.Element)
				{
					XmlElement el = (XmlElement)node;
					switch (el.Name)
					{

						case "Units":

							if (el.InnerText.Trim() == "mm")
								aCatchSize.Units = UnitsType.millimeters;
							else
								aCatchSize.Units = UnitsType.inches;

							break;

						case "Value":

							try { aCatchSize.Diameter = Convert.ToSingle(el.InnerText); }
							catch (FormatException FormatE) { aCatchSize.Diameter = float.NaN; }
							break;
					}
				}
			}

			return aCatchSize;
		}

		/// <summary>
		/// Reads one tolerance point. The child element named Tolerance shares its parent's name
		/// but holds only the tolerance value.
		/// </summary>
		private static TolerancePoint Load_Tolerance(XmlNodeList list)
		{
			TolerancePoint aTolerance = new TolerancePoint();

			foreach (XmlNode node in list)
			{

				if (node.NodeType == XmlNodeType.Element)
				{
					XmlElement el = (XmlElement)node;

					switch (el.Name)
					{

						case "Lower":
							try { aTolerance.Lower = Convert.ToSingle(el.InnerText); }
							catch (FormatException e) { aTolerance.Lower = float.NaN; }
							break;
						case "Tolerance":
							try { aTolerance.Tolerance = Convert.ToSingle(el.InnerText); }
							catch (FormatException e) { aTolerance.Tolerance = float.NaN; }
							break;
						case "Upper":
							try { aTolerance.Upper = Convert.ToSingle(el.InnerText); }
							catch (FormatException e) { aTolerance.Upper = float.NaN; }
							break;
					}
				}
			}

			return aTolerance;
		}


		/// <summary>
		/// Writes the declaration, then a TBRGs root with a Version attribute, then one Model
		/// element per model in list order. The save replaces any existing file.
		/// </summary>
		public static void SaveFile(ModelGroup group, string file)
		{

			XmlDocument doc = new XmlDocument();

			XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", null);

			XmlElement root = doc.DocumentElement;
			// DocumentElement is still null here, so the declaration is inserted as the first node
			// before the root is appended.
			doc.InsertBefore(xmldecl, root);
			XmlElement MainElement = doc.CreateElement("TBRGs");
			MainElement.SetAttribute("Version", "1.0");
			doc.AppendChild(MainElement);

			//step thru models
			foreach (Model model in group.Models)
			{
				Save_Model(MainElement, model, group.DefaultModel);
			}

			doc.Save(file);
		}

		/// <summary>
		/// Writes one Bucket element with Value, Units, TheoreticalCapacity, TheoreticalTips and
		/// PracticalCapacity children. These are the names Load_Buckets reads back.
		/// </summary>
		private static void Save_Bucket(XmlElement parent, BucketClass bucket, BucketClass defaultBucket)
		{
			XmlElement BucketElement = parent.OwnerDocument.CreateElement("Bucket");

			// Reference comparison: only the exact object held as DefaultBucket is flagged, not an
			// equal copy.
			if (bucket == defaultBucket)
			{
				BucketElement.SetAttribute("Default", "true");
			}

			parent.AppendChild(BucketElement);

			//add a Bucket to the model
			XmlElement BucketValue = parent.OwnerDocument.CreateElement("Value");
			BucketElement.AppendChild(BucketValue);
			// A NaN read from a bad value is written back as the culture's NaN text.
			XmlText BucketValueText = parent.OwnerDocument.CreateTextNode(bucket.BucketSize.ToString());
			BucketValue.AppendChild(BucketValueText);

			//units
			XmlElement BucketUnits = parent.OwnerDocument.CreateElement("Units");
			BucketElement.AppendChild(BucketUnits);
			XmlText UnitsText;
			if (bucket.Units == UnitsType.millimeters)
				UnitsText = parent.OwnerDocument.CreateTextNode("mm");
			else
				UnitsText = parent.OwnerDocument.CreateTextNode("inches");
			BucketUnits.AppendChild(UnitsText);

			//theoretical capacity
			XmlElement TheoreticalCapElement = parent.OwnerDocument.CreateElement("TheoreticalCapacity");
			BucketElement.AppendChild(TheoreticalCapElement);
			XmlText TheoreticalCapText = parent.OwnerDocument.CreateTextNode(bucket.TheoreticalCapacity.ToString());
			TheoreticalCapElement.AppendChild(TheoreticalCapText);

			//theoretical tips
			XmlElement TheoreticalTipsElement = parent.OwnerDocument.CreateElement("TheoreticalTips");
			BucketElement.AppendChild(TheoreticalTipsElement);
			XmlText TheoreticalTipsText = parent.OwnerDocument.CreateTextNode(bucket.TheoreticalTips.ToString());
			TheoreticalTipsElement.AppendChild(TheoreticalTipsText);

			//practical capacity
			XmlElement PracticalCapElement = parent.OwnerDocument.CreateElement("PracticalCapacity");
			BucketElement.AppendChild(PracticalCapElement);
			XmlText PracticalCapText = parent.OwnerDocument.CreateTextNode(bucket.PracticalCapacity.ToString());
			PracticalCapElement.AppendChild(PracticalCapText);
		}

		/// <summary>
		/// Writes the model's catch as a Catch element with Value (the diameter) and Units. Units
		/// are "mm" for millimeters, otherwise "inches", which Load_CatchSize reads as inches.
		/// </summary>
		private static void Save_Catch(XmlElement parent, Model model)
		{

			XmlElement CatchElement = parent.OwnerDocument.CreateElement("Catch");

			parent.AppendChild(CatchElement);

			//add a Catch to the model
			XmlElement CatchValue = parent.OwnerDocument.CreateElement("Value");
			CatchElement.AppendChild(CatchValue);
			XmlText CatchValueText = parent.OwnerDocument.CreateTextNode(model.CatchSize.Diameter.ToString());
			CatchValue.AppendChild(CatchValueText);

			XmlElement CatchUnits = parent.OwnerDocument.CreateElement("Units");
			CatchElement.AppendChild(CatchUnits);
			XmlText UnitsText;
			if (model.CatchSize.Units == UnitsType.millimeters)
				UnitsText = parent.OwnerDocument.CreateTextNode("mm");
			else
				UnitsText = parent.OwnerDocument.CreateTextNode("inches");
			CatchUnits.AppendChild(UnitsText);
		}

		/// <summary>
		/// Writes the name text, then Catch, Tolerances and Buckets. Load_Model matches these by
		/// node type and name, so their order does not affect reading.
		/// </summary>
		private static void Save_Model(XmlElement parent, Model model, Model defaultModel)
		{
			//create a new Model element
			XmlElement ModelElement = parent.OwnerDocument.CreateElement("Model");
			// The default model is flagged by reference identity, just like the default bucket.
			if (model == defaultModel)
			{
				ModelElement.SetAttribute("Default", "true");
			}
			parent.AppendChild(ModelElement);

			//create a text node to hold the model name
			XmlText ModelNameText = parent.OwnerDocument.CreateTextNode(model.Name);
			// The name goes in as a direct text child; Load_Model trims it on reading.
			ModelElement.AppendChild(ModelNameText);

			Save_Catch(ModelElement, model);

			//add a Tolerances node within the Model tags
			XmlElement TolerancesElement = parent.OwnerDocument.CreateElement("Tolerances");
			ModelElement.AppendChild(TolerancesElement);

			//go thru toerances
			foreach (TolerancePoint t in model.Tolerances)
			{
				Save_Tolerance(TolerancesElement, t);
			}



			XmlElement BucketsElement = parent.OwnerDocument.CreateElement("Buckets");
			ModelElement.AppendChild(BucketsElement);

			//go thru Buckets
			foreach (BucketClass bucket in model.Buckets)
			{
				Save_Bucket(BucketsElement, bucket, model.DefaultBucket);
			}

		}

		/// <summary>
		/// Writes Lower, Upper, then a nested Tolerance element holding the tolerance value, under
		/// an outer Tolerance element.
		/// </summary>
		private static void Save_Tolerance(XmlElement parent, TolerancePoint point)
		{
			//create a new Tolerance element
			XmlElement ToleranceElement = parent.OwnerDocument.CreateElement("Tolerance");
			parent.AppendChild(ToleranceElement);

			XmlElement LowerElement = parent.OwnerDocument.CreateElement("Lower");
			ToleranceElement.AppendChild(LowerElement);
			XmlText LowerText = parent.OwnerDocument.CreateTextNode(point.Lower.ToString());
			LowerElement.AppendChild(LowerText);

			XmlElement UpperElement = parent.OwnerDocument.CreateElement("Upper");
			ToleranceElement.AppendChild(UpperElement);
			XmlText UpperText = parent.OwnerDocument.CreateTextNode(point.Upper.ToString());
			UpperElement.AppendChild(UpperText);

			XmlElement TolElement = parent.OwnerDocument.CreateElement("Tolerance");
			ToleranceElement.AppendChild(TolElement);
			XmlText TolText = parent.OwnerDocument.CreateTextNode(point.Tolerance.ToString());
			TolElement.AppendChild(TolText);
		}

	}


}
