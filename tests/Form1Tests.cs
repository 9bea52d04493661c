/*
 * Exercises Form1 end to end through its real controls: each test gets a freshly shown form,
 * presses buttons with PerformClick, raises the form's own Click by reflection, and writes inputs
 * straight into text boxes. Net items are added by arming T or P and then clicking the form, and
 * arcs by clicking a source item and then a target. Start and the About menu run inside
 * WithModalsAnswered, whose timer presses each modal window's first button and records that window
 * in opened, from which Messages later reads the shown text. Assertions then read the drawn
 * marking buttons, the list box, and the form's public Transactions and flags.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using petrinetsimulator;
using Xunit;

namespace PetriNetSimulator.Tests
{
    /// <summary>
    /// Drives a shown Form1 the way a user does. The tests share the UI, so they stay in this one
    /// class, which xunit runs one test at a time.
    /// </summary>
    public class Form1Tests : IDisposable
    {
        /// <summary>
        /// The two verdicts Method2 reports in a message box; tests compare them with what Messages
        /// returns.
        /// </summary>
        const string Alive = "This PetriNet Is Alive In This Serial Transaction";
        const string Dead = "This PetriNet Is Dead";

        /// <summary>
        /// xunit builds a new instance for each test, so every test starts with its own form and an
        /// empty opened list.
        /// </summary>
        readonly Form1 form = new Form1();
        /// <summary>Every modal window that opened while a user action ran, in order.</summary>
        readonly List<Form> opened = new List<Form>();

        public Form1Tests()
        {
            // The form is shown and messages are pumped once, so later clicks and coordinate
            // conversions act on a displayed window.
            form.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        T Find<T>(string name) where T : Control
        {
            // The search includes nested controls; Single throws when the name is missing or
            // repeated, so a missing control fails the test.
            return (T)form.Controls.Find(name, true).Single();
        }

        Button Item(string text)
        {
            // Only direct children of the form are searched, matched by their caption, which is
            // how net items such as "T1" or "P1" are found.
            return form.Controls.OfType<Button>().Single(b => b.Text == text);
        }

        List<Button> Markings()
        {
            // Marking buttons are recognised by their "mio" prefix, for example "mio0:1,0,", and
            // are returned in the form's control order.
            return form.Controls.OfType<Button>().Where(b => b.Text.StartsWith("mio")).ToList();
        }

        List<string> Messages()
        {
            // Mono's message box paints its text itself and keeps it in this field.
            return opened.Select(f => (string)f.GetType()
                .GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f)).ToList();
        }

        void Click(string name)
        {
            Find<Button>(name).PerformClick();
        }

        void ClickForm()
        {
            // OnClick is protected, so reflection raises the form's Click as a click on empty
            // space would, without moving the cursor.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(form, new object[] { EventArgs.Empty });
        }

        void Add(string kind)
        {
            // Arms the T or P tool, then the form click places one item of that kind at the
            // cursor.
            Click(kind);
            ClickForm();
        }

        void Arc(string from, string to)
        {
            // Clicking a place and then a transition makes an input arc; clicking a transition and
            // then a place makes an output arc.
            Item(from).PerformClick();
            Item(to).PerformClick();
        }

        /// <summary>P1 -> T1 -> P2.</summary>
        void DrawNet()
        {
            // Items are numbered per kind in creation order, giving T1, then P1 and P2.
            Add("Transaction");
            Add("Place");
            Add("Place");
            Arc("P1", "T1");
            Arc("T1", "P2");
        }

        void Type(string name, string text)
        {
            // Assigning Text raises TextChanged but no key events.
            Find<TextBox>(name).Text = text;
        }

        /// <summary>
        /// Runs the action while a timer presses the first button of each modal window that opens.
        /// One that its button leaves open is closed on the next tick, and fails the test.
        /// </summary>
        void WithModalsAnswered(Action action)
        {
            // Set when a window that was already answered is still visible on a later tick.
            bool stuck = false;
            // A Windows Forms timer ticks on the UI thread, and ShowDialog runs its own message
            // loop, so ticks keep coming while a modal window blocks the action.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // The list is copied first because closing a form changes OpenForms during the
                // loop.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    // Closed dialogs stay hidden rather than disposed, so they are skipped here
                    // instead of counting as stuck.
                    if (f == form || !f.Visible)
                    {
                        continue;
                    }
                    if (opened.Contains(f))
                    {
                        // Its own button did not close it; closing it here keeps the action from
                        // hanging while the flag still fails the test.
                        stuck = true;
                        f.Close();
                    }
                    else
                    {
                        opened.Add(f);
                        // The first button is OK on both a message box and the About dialog.
                        f.Controls.OfType<Button>().First().PerformClick();
                    }
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                // Disposing the timer in finally stops it even when the action throws, so no tick
                // outlives this call.
                timer.Dispose();
            }
            // Checked only after the timer is gone, so a stuck window fails the test instead of
            // hanging it.
            Assert.False(stuck, "a window stayed open after its button was pressed");
        }

        /// <summary>
        /// Presses Start and pumps messages until the background run has drawn a marking or a
        /// message has been shown.
        /// </summary>
        void Start()
        {
            // Baseline counts; the wait below ends as soon as either one grows.
            int markings = Markings().Count;
            int messages = opened.Count;
            WithModalsAnswered(() =>
            {
                Click("btnStart");
                Stopwatch watch = Stopwatch.StartNew();
                // The 5-second cap ends the wait if nothing is ever drawn or shown, and the test's
                // assertions then report it; pumping keeps the form and the answering timer
                // running meanwhile.
                while (Markings().Count == markings && opened.Count == messages && watch.ElapsedMilliseconds < 5000)
                {
                    Application.DoEvents();
                }
            });
        }

        [Fact]
        public void StartShowsTheMaximizedWindowWithMethod1Active()
        {
            Assert.Equal("PetriNet", form.Text);
            // Under Xvfb no window manager maximizes a shown window, so this asks a fresh form.
            using (Form1 unshown = new Form1())
            {
                Assert.Equal(FormWindowState.Maximized, unshown.WindowState);
            }
            Assert.Equal("T", Find<Button>("Transaction").Text);
            Assert.Equal("P", Find<Button>("Place").Text);
            Assert.Equal("Start", Find<Button>("btnStart").Text);
            Assert.Equal("ChangeMethod", Find<Button>("btnChangeMethod").Text);
            Find<TextBox>("txtbxInputMiu");
            Find<TextBox>("txtbxLevel");
            Find<TextBox>("txtbxSerialTransaction");
            Find<ListBox>("listBox1");
            Assert.Equal(new[] { "About", "Restart Simulator" },
                form.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text));
            // Green marks the active method; the inactive label keeps the form's background
            // colour.
            Assert.Equal(Color.FromArgb(0, 192, 0), Find<Label>("lblMethod1").BackColor);
            Assert.Equal(form.BackColor, Find<Label>("lblMethod2").BackColor);
        }

        [Fact]
        public void ArmedTOrPThenAFormClickAddsATransitionOrAPlaceAtTheCursor()
        {
            Add("Transaction");
            Add("Place");

            TransactionClass t1 = form.Transactions["T1"];
            Assert.Same(t1, Item("T1"));
            // ClickForm leaves the cursor where it is, so the item lands at the cursor position in
            // client coordinates.
            Assert.Equal(form.PointToClient(Cursor.Position), t1.Location);
            Assert.IsType<PlaceClass>(Item("P1"));
        }

        [Fact]
        public void ArmingOneKindDisarmsTheOtherAndASecondClickDisarmsItself()
        {
            Click("Transaction");
            // Arming P after T disarms T, so this click adds one place and no transition.
            Add("Place");
            Assert.Empty(form.Transactions);
            Assert.Single(form.Controls.OfType<PlaceClass>());

            Click("Place");
            Add("Transaction");
            // This second form click adds nothing, which shows that placing an item also disarms
            // its kind.
            ClickForm();
            Assert.Single(form.Transactions);
            Assert.Single(form.Controls.OfType<PlaceClass>());

            Click("Transaction");
            // Clicking an armed tool again disarms it, so the next form click adds nothing.
            Click("Transaction");
            ClickForm();
            Assert.Single(form.Transactions);
        }

        [Fact]
        public void ArcsRaiseTheTransitionsInputAndOutputCounts()
        {
            DrawNet();

            TransactionClass t1 = form.Transactions["T1"];
            // Arc P1->T1 sets I[1] and arc T1->P2 sets O[2], with index 0 left at zero.
            Assert.Equal(new[] { 0, 1, 0 }, t1.I.Take(3));
            Assert.Equal(new[] { 0, 0, 1 }, t1.O.Take(3));
            // Both drawing flags are clear again once the arcs are finished.
            Assert.False(form.placeDrawFlag || form.transactionDrawFlag);
        }

        [Fact]
        public void AWrongCountOrANegativeMarkingIsRefusedAndRunsNothing()
        {
            DrawNet();
            Type("txtbxLevel", "1");

            // "1" gives one value for two places and "1,-1" holds a negative count, and each is
            // refused with the same message.
            Type("txtbxInputMiu", "1");
            Start();
            Type("txtbxInputMiu", "1,-1");
            Start();

            Assert.Equal(new[] { "Wrong Initialize", "Wrong Initialize" }, Messages());
            Assert.Empty(Markings());
            Assert.Empty(Find<ListBox>("listBox1").Items);
        }

        [Fact]
        public void Method1DrawsTheTreeAndListsTheMarkingsBelowTheLevel()
        {
            DrawNet();
            Type("txtbxInputMiu", "1,0");
            Type("txtbxLevel", "1");

            Start();

            // The marking 1,0 fires T1, moving P1's token to P2 (0,1); with level 1 the tree stops
            // after one firing.
            Assert.Equal(new[] { "mio0:1,0,", "mio1:0,1," }, Markings().Select(b => b.Text));
            Assert.Contains(form.Controls.OfType<Label>(), l => l.Text == "T1");
            Assert.Equal(new[] { "mio0::tavali:->T1,Level:1::Miu(Tokens)::0,1," },
                Find<ListBox>("listBox1").Items.Cast<string>());
        }

        [Fact]
        public void Method1DrawsADisabledTransitionButNeitherExpandsNorListsIt()
        {
            DrawNet();
            Add("Transaction");
            Arc("P2", "T2");
            Type("txtbxInputMiu", "1,0");
            Type("txtbxLevel", "2");

            Start();

            // At level 2, T1 fires again from 0,1 and gives -1,2, which is drawn but not expanded;
            // T2 from 1,-1 is shown too, but only the enabled path T1->T2 ending at 0,0 is listed.
            Assert.Equal(new[] { "mio0:1,0,", "mio1:0,1,", "mio2:-1,2,", "mio2:0,0,", "mio1:1,-1," },
                Markings().Select(b => b.Text));
            Assert.Equal(new[] { "mio0::tavali:->T1->T2,Level:2::Miu(Tokens)::0,0," },
                Find<ListBox>("listBox1").Items.Cast<string>());
        }

        [Fact]
        public void ChangeMethodSwapsWhichMethodStartRuns()
        {
            DrawNet();
            Type("txtbxInputMiu", "1,0");
            Type("txtbxLevel", "1");
            // Method2 reads the firing sequence from this box, with transitions written in lower
            // case.
            Type("txtbxSerialTransaction", "t1");

            Click("btnChangeMethod");
            Assert.Equal(form.BackColor, Find<Label>("lblMethod1").BackColor);
            Assert.Equal(Color.FromArgb(0, 192, 0), Find<Label>("lblMethod2").BackColor);
            Start();
            Assert.Equal(new[] { Alive }, Messages());
            Assert.Empty(Find<ListBox>("listBox1").Items);

            Click("btnChangeMethod");
            Start();
            // Back on Method1, Start adds no message and lists one path.
            Assert.Single(Messages());
            Assert.Single(Find<ListBox>("listBox1").Items);
        }

        [Fact]
        public void Method2DrawsEachMarkingBelowTheLastAndSaysTheNetIsAlive()
        {
            DrawNet();
            Type("txtbxInputMiu", "1,0");
            Type("txtbxSerialTransaction", "t1");
            Click("btnChangeMethod");

            Start();

            List<Button> markings = Markings();
            Assert.Equal(new[] { "mio0:1,0,", "mio0:0,1," }, markings.Select(b => b.Text));
            // Each marking Method2 draws sits 30 pixels below the one before it.
            Assert.Equal(30, markings[1].Top - markings[0].Top);
            Assert.Equal(new[] { Alive }, Messages());
        }

        [Fact]
        public void Method2StopsAtTheFirstFiringThatIsNotEnabledAndSaysTheNetIsDead()
        {
            DrawNet();
            Type("txtbxInputMiu", "1,0");
            Type("txtbxSerialTransaction", "t1,t1,t1");
            Click("btnChangeMethod");

            Start();

            // The third t1 fires from 0,1 and gives -1,2, which is drawn before the run stops and
            // reports the net as dead.
            Assert.Equal(new[] { "mio0:1,0,", "mio0:0,1,", "mio0:-1,2," }, Markings().Select(b => b.Text));
            Assert.Equal(new[] { Dead }, Messages());

            // T2 takes a token from P2 and gives it back, so it can't fire while P2 is empty.
            Add("Transaction");
            Arc("P2", "T2");
            Arc("T2", "P2");
            Type("txtbxSerialTransaction", "t2");
            Start();
            Assert.Equal(new[] { Dead, Dead }, Messages());
        }

        [Fact]
        public void TheAboutMenuOpensADialogThatItsButtonCloses()
        {
            // Items[0] is the About menu item; its dialog is modal, so the timer presses its OK
            // button.
            WithModalsAnswered(() => form.MainMenuStrip.Items[0].PerformClick());

            Form about = Assert.Single(opened);
            Assert.Equal("About", about.Text);
            Assert.Contains(about.Controls.OfType<Label>(), l => l.Text == "PetriNet Simulator");
            // The dialog is closed but not disposed, so its text and controls can still be read
            // here.
            Assert.False(about.Visible);
        }
    }
}
