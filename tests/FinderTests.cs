/*
 * Tests the popup finder by writing a small semicolon-separated object list to a temp file,
 * loading it through a Finder, and then driving the shared static search form and
 * BusinessController as the client would. Load fills the static Finder.finderObjects and
 * Finder.searchForm, and the Extended and ServerName settings outlive a test, so the tests run one
 * at a time and Dispose resets them. Modal message boxes and the modal finder are handled by
 * RunModal, whose timer acts from inside the modal message loop.
 */
using NavPopupFinderNET;
using NavPopupFinderNET.BusinessLayer;
using NavPopupFinderNET.ResourceLayer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NavFinderTests
{
    public class FinderTests : IDisposable
    {
        private readonly string file = Path.GetTempFileName();
        private readonly Finder finder = new Finder();
        /// <summary>
        /// Records the object type of each event with id 1, in the order the form raised them.
        /// </summary>
        private readonly List<int> sentTypes = new List<int>();

        public FinderTests()
        {
            // Each line is type;number;name, covering types 1 through 5; the tests expect type 1
            // to be dropped in both modes and types 4 and 5 to be kept only when Extended.
            File.WriteAllText(file, "1;18;Customer\r\n2;21;Customer Card\r\n2;22;Customer List\r\n3;6;Trial Balance\r\n4;1;Import Budget\r\n5;80;Sales-Post\r\n");
        }

        public void Dispose()
        {
            // Static settings changed through finder survive this instance, so the next test must
            // start non-extended and with an empty server name.
            ResourceController.Extended = false;
            ResourceController.ServerName = String.Empty;
            File.Delete(file);
        }

        private static void Press(Form form, Keys keys)
        {
            // Calls the protected OnKeyDown directly, so the form's key handling runs without a
            // focused window or a real key press.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { new KeyEventArgs(keys) });
        }

        /// <summary>
        /// Runs modal while a timer calls act once inside its loop; a second tick means act did
        /// not end the loop, and the timer then ends it itself. Returns the number of ticks.
        /// </summary>
        private static int RunModal(Action modal, Action act, Func<Form> target)
        {
            // The WinForms timer ticks on this thread only while modal pumps messages; if act ends
            // the loop, modal returns and the timer stops at one tick, and otherwise the second
            // tick hides target so that the test fails on the count instead of hanging.
            int ticks = 0;
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += (sender, e) => { if (++ticks == 1) act(); else { timer.Stop(); target().Hide(); } };
            timer.Start();
            modal();
            timer.Stop();
            return ticks;
        }

        private static string[] LoadWithMessageBox(Finder finder, string filename)
        {
            string[] shown = null;
            // The message box is found among the open forms by its runtime type name; its message
            // text sits in a private field, and Text holds only the caption.
            Func<Form> box = () => Application.OpenForms.Cast<Form>().ToList().First(f => f.GetType().Name == "MessageBoxForm");
            RunModal(() => finder.Load(filename), () => {
                Form shownBox = box();
                shown = new[] { shownBox.Text, (string)shownBox.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(shownBox) };
                shownBox.Close();
            }, box);
            return shown;
        }

        /// <summary>
        /// Throws if choosing and pressing Enter raised no event with id 1, because Last needs at
        /// least one entry.
        /// </summary>
        private int SentType(Action choose)
        {
            choose();
            Finder.searchForm.PressEnter();
            return sentTypes.Last();
        }

        private void LoadAndListen()
        {
            finder.Load(file);
            // Subscribes after Load, which is what fills Finder.searchForm, and ChangeSource(2)
            // makes each key sequence start from forms.
            Finder.searchForm.OnEvent += (eventId, type, name) => { if (eventId == 1) sentTypes.Add(type); };
            Finder.searchForm.ChangeSource(2);
        }

        [Fact]
        public void Load_KeepsFormsAndReports_AndDataportsAndCodeunitsWhenExtended()
        {
            finder.Load(file);
            // Only the two forms and the report survive, in file order.
            Assert.Equal(new[] { "2;21;Customer Card", "2;22;Customer List", "3;6;Trial Balance" }, Finder.finderObjects.Select(o => o.Type + ";" + o.Number + ";" + o.Name));

            finder.Extended = true;
            finder.Load(file);
            // Extended adds dataport 4 and codeunit 5, but the type 1 line is still dropped.
            Assert.Equal(new[] { 2, 2, 3, 4, 5 }, Finder.finderObjects.Select(o => o.Type));
        }

        [Fact]
        public void Load_ShowsMissingFileOrMalformedLine_AndKeepsTheLinesBefore()
        {
            string missing = Path.Combine(Path.GetTempPath(), "missing.dat");
            // A missing file gives a box whose caption is the assembly name and whose text quotes
            // the full path, and the list stays empty.
            Assert.Equal(new[] { "NavPopupFinderNET", "The file: '" + missing + "' was not found." }, LoadWithMessageBox(finder, missing));
            Assert.Empty(Finder.finderObjects);

            // The second line has "six" as its number, so loading stops there: the first line is
            // kept and the third is never read.
            File.WriteAllText(file, "2;21;Customer Card\r\n3;six;Trial Balance\r\n2;22;Customer List\r\n");
            Assert.Equal(new[] { "NavPopupFinderNET", "An error occured when loading file: '" + file + "'." }, LoadWithMessageBox(finder, file));
            Assert.Equal(new[] { "Customer Card" }, Finder.finderObjects.Select(o => o.Name));
        }

        [Fact]
        public void Suggest_NamesOfTheCurrentType_AndTooltipsCountPerType()
        {
            finder.Load(file);
            TextBox text = (TextBox)Finder.searchForm.Controls["txtFind"];
            // Suggestions hold only names of the current type, which is forms right after Load.
            Assert.Equal(new[] { "Customer Card", "Customer List" }, text.AutoCompleteCustomSource.Cast<string>());

            Finder.searchForm.ChangeSource(3);
            Assert.Equal(new[] { "Trial Balance" }, text.AutoCompleteCustomSource.Cast<string>());

            // The count comes from the loaded objects: two type 2 lines give "Forms (2)".
            Assert.Equal("Forms (2)\n\nAlt+F", BusinessController.GetTooltip(2));
            Assert.Equal("Reports (1)\n\nAlt+R", BusinessController.GetTooltip(3));
        }

        [Fact]
        public void ChooseType_SwapChangeSourceAndKeys_WrapWithinFormsAndReports()
        {
            LoadAndListen();
            // Trace: start on 2; Swap(1) gives 3; Swap(1) wraps to 2; Swap(-1) wraps back to 3; F9
            // steps on to 2; Shift+F9 steps back to 3; Alt+F picks forms and Alt+2 picks reports;
            // Alt+D still sends 3 while not extended.
            Assert.Equal(2, SentType(() => { }));
            Assert.Equal(3, SentType(() => Finder.searchForm.Swap(1)));
            Assert.Equal(2, SentType(() => Finder.searchForm.Swap(1)));
            Assert.Equal(3, SentType(() => Finder.searchForm.Swap(-1)));
            Assert.Equal(2, SentType(() => Press(Finder.searchForm, Keys.F9)));
            Assert.Equal(3, SentType(() => Press(Finder.searchForm, Keys.F9 | Keys.Shift)));
            Assert.Equal(2, SentType(() => Press(Finder.searchForm, Keys.F | Keys.Alt)));
            Assert.Equal(3, SentType(() => Press(Finder.searchForm, Keys.D2 | Keys.Alt)));
            Assert.Equal(3, SentType(() => Press(Finder.searchForm, Keys.D | Keys.Alt)));
        }

        [Fact]
        public void ChooseType_Extended_WrapsWithinFormsToCodeunits()
        {
            finder.Extended = true;
            LoadAndListen();
            // With five types the wrap spans 2 to 5: Shift+F9 from forms goes to codeunits, and F9
            // from codeunits returns to forms.
            Assert.Equal(5, SentType(() => Press(Finder.searchForm, Keys.F9 | Keys.Shift)));
            Assert.Equal(2, SentType(() => Press(Finder.searchForm, Keys.F9)));
            Assert.Equal(4, SentType(() => Press(Finder.searchForm, Keys.D | Keys.Alt)));
            Assert.Equal(5, SentType(() => Finder.searchForm.ChangeSource(5)));
            Assert.Equal(2, SentType(() => Finder.searchForm.Swap(1)));
        }

        [Fact]
        public void Return_SendsTheChosenType()
        {
            finder.Load(file);
            // A fresh form with no suggestions still reports the chosen type and typed text: Alt+R
            // then Return sends event 1 with type 3.
            SearchForm form = new SearchForm(new string[0]);
            List<object[]> events = new List<object[]>();
            form.OnEvent += (eventId, type, name) => events.Add(new object[] { eventId, type, name });

            Press(form, Keys.R | Keys.Alt);
            form.SetText("Trial Balance");
            Press(form, Keys.Return);

            Assert.Equal(new object[] { 1, 3, "Trial Balance" }, events.Last());
        }

        [Fact]
        public void Open_LinkForFormsAndReports_NoneForUnknownNamesDataportsAndCodeunits()
        {
            finder.Database = "My Database";
            finder.Company = "Smith & Sons";
            finder.ServerType = "NAVISION";
            finder.Load(file);

            // Names match without regard to case, values are percent-encoded, reports add
            // requestform=Yes, and a set server name comes first in the query.
            Assert.Equal("navision://client/run?database=My%20Database&company=Smith%20%26%20Sons&target=Form21&servertype=NAVISION", BusinessController.GetLink(Finder.finderObjects, 2, "customer CARD"));
            Assert.Equal("navision://client/run?database=My%20Database&company=Smith%20%26%20Sons&target=Report6&requestform=Yes&servertype=NAVISION", BusinessController.GetLink(Finder.finderObjects, 3, "Trial Balance"));
            finder.ServerName = "srv\\nav";
            Assert.Equal("navision://client/run?servername=srv%5Cnav&database=My%20Database&company=Smith%20%26%20Sons&target=Form22&servertype=NAVISION", BusinessController.GetLink(Finder.finderObjects, 2, "Customer List"));
            // Null when the name is not loaded for that type, as with Customer Card asked for as a
            // report, and always for dataports and codeunits.
            Assert.Null(BusinessController.GetLink(Finder.finderObjects, 2, "Chart of Accounts"));
            Assert.Null(BusinessController.GetLink(Finder.finderObjects, 3, "Customer Card"));

            finder.Extended = true;
            finder.Load(file);
            Assert.Null(BusinessController.GetLink(Finder.finderObjects, 4, "Import Budget"));
            Assert.Null(BusinessController.GetLink(Finder.finderObjects, 5, "Sales-Post"));
        }

        [Fact]
        public void Dismiss_EscapeOrEvent0HidesTheBox_AnUnknownNameKeepsItOpen()
        {
            finder.Load(file);
            Func<Form> box = () => Finder.searchForm;
            bool openAfterUnknown = false;
            // An unknown name with Enter leaves the box open, and Escape must then end the modal
            // loop within the single tick.
            Assert.Equal(1, RunModal(finder.Show, () => {
                Finder.searchForm.SetText("Chart of Accounts");
                Finder.searchForm.PressEnter();
                openAfterUnknown = Finder.searchForm.Visible;
                Press(Finder.searchForm, Keys.Escape);
            }, box));
            Assert.True(openAfterUnknown);

            // Close ends the modal loop but only hides the static form, so it stays undisposed for
            // the next Show.
            Assert.Equal(1, RunModal(finder.Show, Finder.searchForm.Close, box));
            Assert.False(Finder.searchForm.Visible);
            Assert.False(Finder.searchForm.IsDisposed);
        }
    }
}
