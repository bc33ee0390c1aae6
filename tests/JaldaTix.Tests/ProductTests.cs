/*
 * Tests of the products window, the tolerance editor and the models XML file, each stepping
 * through a window's actions in the order a user takes them. The edit test saves into the
 * program's own models file and reads the new model back from it. The flag test round-trips a
 * hand-built model group through a temporary file. The tolerance tests type a band into the editor
 * and check either its built point or its error text. Each window is shown before its handlers run
 * and is disposed when its test ends.
 */
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using JaldaTix;
using Xunit;

public class ProductTests
{
    [Fact]
    public void AModelEditedInTheProductsWindowIsSavedToTheModelsFile()
    {
        // The program has read its models, seeding the file, before the products window opens
        // (and before a method naming ManageProducts is compiled).
        Assert.NotEmpty(FormMain.TbrgModels.Models);
        EditAndSave();
    }

    /// <summary>
    /// Adds a model, names it, gives it one bucket in inches, saves, and then reads the file back
    /// after the window has closed. Each value is set in its editor before the matching edit
    /// handler is called, as a user types before confirming.
    /// </summary>
    private static void EditAndSave()
    {
        using (ManageProducts form = new ManageProducts())
        {
            form.Show();
            Ui.Call(form, "btnModelAdd_Click");
            Ui.Field<TextBox>(form, "tbModelEdit").Text = "RG300";
            Ui.Call(form, "lbModels_EditModel");
            Ui.Call(form, "btnBucketAdd_Click");
            BucketSizeEditor editor = Ui.Field<BucketSizeEditor>(form, "bseBucketEdit");
            editor.tbSizeValue.Text = "0.25";
            // Clearing the millimetre flag is what the file must show as inches.
            editor.UnitsMM = false;
            Ui.Call(form, "lbBuckets_EditBucket");
            Ui.Call(form, "btnSave_Click");
        }
        // The added model is expected to be the file's last one.
        Model saved = XmlHandler.LoadFile(ManageProducts.m_ModelInfoFile).Models.Last();
        Assert.Equal("RG300", saved.Name);
        Assert.Equal(0.25f, saved.DefaultBucket.BucketSize);
        Assert.Equal(UnitsType.inches, saved.DefaultBucket.Units);
    }

    [Fact]
    public void OnlyTheDefaultModelAndBucketInstancesAreFlaggedInTheFile()
    {
        ModelGroup group = new ModelGroup();
        // Both models get buckets of 0.2 and 0.5, with the 0.5 instance as their default.
        foreach (string name in new[] { "A", "B" })
        {
            Model model = new Model { Name = name };
            model.Buckets.Add(new BucketClass { BucketSize = 0.2f });
            model.Buckets.Add(new BucketClass { BucketSize = 0.5f });
            model.DefaultBucket = model.Buckets[1];
            group.Models.Add(model);
        }
        // A's default is replaced by a new bucket that equals its first bucket in size but is not
        // one of its instances. The file then flags none of A's buckets, so A reads back with a
        // null default, while B's default still comes back as the very instance in its list.
        group.Models[0].DefaultBucket = new BucketClass { BucketSize = 0.2f };
        group.DefaultModel = group.Models[1];
        string file = Path.GetTempFileName();
        XmlHandler.SaveFile(group, file);

        ModelGroup read = XmlHandler.LoadFile(file);
        Assert.Equal("B", read.DefaultModel.Name);
        Assert.Null(read.Models[0].DefaultBucket);
        Assert.Same(read.Models[1].Buckets[1], read.Models[1].DefaultBucket);
    }

    /// <summary>
    /// The band is accepted only if the lower limit parses, the upper limit is above it (equal
    /// limits are refused), and the tolerance is a number. The tolerance is entered as a percent:
    /// "2" becomes 0.02. With "infinity" as the upper limit, the reported error is the tolerance
    /// one.
    /// </summary>
    [Theory]
    [InlineData("0", "100", "2", "")]
    [InlineData("10", "5", "2", "Upper limit value must be greater than lower limit value.")]
    [InlineData("10", "10", "2", "Upper limit value must be greater than lower limit value.")]
    [InlineData("", "100", "2", "Lower limit rainfall rate - value does not appear to be a valid number.")]
    [InlineData("0", "infinity", "x", "Tolerance - value does not appear to be a number.")]
    public void TheToleranceEditorTakesOnlyABandWithAnUpperLimitAboveItsLower(string lower, string upper, string tolerance, string error)
    {
        using (ToleranceEditor editor = new ToleranceEditor())
        {
            Ui.Field<TextBox>(editor, "tbLower").Text = lower;
            Ui.Field<TextBox>(editor, "tbUpper").Text = upper;
            Ui.Field<TextBox>(editor, "tbTolerance").Text = tolerance;
            // For the valid band the expected text is empty, so that case is decided by the Result
            // check below.
            Assert.Contains(error, (string)Ui.Call(editor, "BuildPoint"));
            if (error == "")
                Assert.Equal(0.02f, editor.Result.Tolerance);
            else
                Assert.Null(editor.Result);
        }
    }

    [Fact]
    public void TheToleranceEditorTakesTheDecimalPointInAnyCulture()
    {
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        // German formatting uses a comma as the decimal separator. The editor must still show
        // 0.025 so that it builds back to 0.025, and it must read "1.5" as 1.5 % (0.015), not as
        // fifteen.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            using (ToleranceEditor editor = new ToleranceEditor(new TolerancePoint { Lower = 0, Upper = 100, Tolerance = 0.025f }))
            {
                Assert.Equal("", (string)Ui.Call(editor, "BuildPoint"));
                Assert.Equal(0.025f, editor.Result.Tolerance);
                Ui.Field<TextBox>(editor, "tbTolerance").Text = "1.5";
                Ui.Call(editor, "BuildPoint");
                Assert.Equal(0.015f, editor.Result.Tolerance);
            }
        }
        finally
        {
            // The thread's culture is restored even on failure, so later tests on this thread keep
            // it.
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void TheProductsWindowCopesWithAModelWithoutBucketsAndWithNoModels()
    {
        using (ManageProducts form = new ManageProducts())
        {
            form.Show();
            ListBox models = Ui.Field<ListBox>(form, "lbModels");
            // The added model has no buckets, so the default-bucket button is pressed with nothing
            // to choose.
            Ui.Call(form, "btnModelAdd_Click");
            Ui.Call(form, "lbModels_EditModel");
            Ui.Call(form, "btnBucketDefault_Click");
            // The count is taken once, so there is one removal for each model listed at the start.
            for (int i = models.Items.Count; i > 0; i--)
                Ui.Call(form, "btnModelRemove_Click");
            Assert.Equal("No model available", models.Items[0]);
            Assert.Equal("No bucket available", Ui.Field<ListBox>(form, "lbBuckets").Items[0]);
        }
    }

    [Fact]
    public void TheToleranceButtonsTakeTheChosenRowOfTheSortedGridAndNoneOfAnEmptyOne()
    {
        using (ManageProducts form = new ManageProducts())
        {
            form.Show();
            // The first model's bands: 0 to 100 at 2 %, 100 to 500 at 3 %.
            DataGridView grid = Ui.Field<DataGridView>(form, "dgvTolerances");
            // Sorting by tolerance, descending, puts the 100 to 500 band first. Deleting the
            // current row must therefore remove that band, not the first one in the model's own
            // order.
            grid.Sort(grid.Columns["tolerance"], ListSortDirection.Descending);
            grid.CurrentCell = grid.Rows[0].Cells[0];
            Ui.Call(form, "btnTolDelete_Click");
            Assert.Equal("0  to 100", grid.Rows.Cast<DataGridViewRow>().Single().Cells["rate"].Value);

            grid.CurrentCell = grid.Rows[0].Cells[0];
            Ui.Call(form, "btnTolDelete_Click");
            Assert.Equal(0, grid.Rows.Count);
            // With the grid empty, edit and delete have no row to act on and must not throw.
            Ui.Call(form, "btnTolEdit_Click");
            Ui.Call(form, "btnTolDelete_Click");
        }
    }
}
