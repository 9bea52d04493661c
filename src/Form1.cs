using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace petrinetsimulator
{
    public class Form1 : Form
    {
        public Point RedPoint = new Point();
        public string PlaceTextName = "";
        public string TransactionTextName = "";
        /// <summary>
        /// Keyed by the transition's text, "T1" to "Tn"; CalculateMiuI looks up "T" + i for i from
        /// 1 to numberOfTransaction, which works because CreateNewTransaction names them from one
        /// counter without gaps.
        /// </summary>
        public Dictionary<string, TransactionClass> Transactions = new Dictionary<string, TransactionClass>();
        /// <summary>
        /// Initial marking: Miu0[k] is the token count of place Pk, and index 0 is unused.
        /// </summary>
        private int[] Miu0 = new int[15];

        /// <summary>
        /// Numbers the lines written to listBox1; nothing here resets it, so numbering continues
        /// across runs.
        /// </summary>
        public int countOfmiu = 0;

        // For DrawingPlace or Transaction
        public bool placeDrawFlag;
        /// <summary>
        /// True while a trail runs from a transition; placeDrawFlag above does the same for places,
        /// and the background Draw loops stop when the opposite control's click clears them.
        /// </summary>
        public bool transactionDrawFlag;

        // For Show Place and Transaction
        public bool FlagNewPlace = false;
        /// <summary>
        /// With FlagNewPlace above, arms the next form click; the buttons keep at most one of the
        /// two true, and creating a control clears it.
        /// </summary>
        public bool FlagNewTransaction = false;

        private IContainer components = null;
        private FlowLayoutPanel flowLayoutPanel1;
        private Button Transaction;
        private Button Place;
        private Button btnStart;
        private TextBox txtbxInputMiu;
        private Label label1;
        private Label label2;
        private Label lblMethod1;
        private TextBox txtbxLevel;
        private ListBox listBox1;
        private Label label4;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripMenuItem restartProgrammToolStripMenuItem;
        private Label lblMethod2;
        private TextBox txtbxSerialTransaction;
        private Label label6;
        private Button btnChangeMethod;

        public Form1()
        {
            // Turned off so the trail-drawing background threads can call PointToClient on the
            // form without the cross-thread check raising an exception.
            Control.CheckForIllegalCrossThreadCalls = false;
            InitializeComponent();
        }


        #region Add Place or Transaction
        /// <summary>
        /// Only ever incremented, these counters name each new control and also bound the loops
        /// over places and transitions and the count check in InitializeMiu0.
        /// </summary>
        int numberOfTransaction = 0;
        int numberOfPlace = 0;

        private void Transaction_Click(object sender, EventArgs e)
        {
            if (!FlagNewTransaction)
            {
                FlagNewTransaction = true;
                FlagNewPlace = false;
            }
            else
            {
                FlagNewTransaction = false;
            }
        }

        private void Place_Click(object sender, EventArgs e)
        {
            if (!FlagNewPlace)
            {
                FlagNewPlace = true;
                FlagNewTransaction = false;
            }
            else
            {
                FlagNewPlace = false;
            }
        }

        void CreateNewPlace()
        {
            PlaceClass place = new PlaceClass(this);
            // Prefix P then a number; PlaceClass and TransactionClass parse the number back with
            // Substring(1) to index I, O and markings.
            place.Text = "P" + (++numberOfPlace);

            Controls.Add(place);
            place.Location = PointToClient(Cursor.Position);

            FlagNewPlace = false;

        }
        void CreateNewTransaction()
        {
            TransactionClass transaction = new TransactionClass(this);
            transaction.Text = "T" + (++numberOfTransaction);

            Controls.Add(transaction);
            transaction.Location = PointToClient(Cursor.Position);

            FlagNewTransaction = false;
            Transactions.Add(transaction.Text, transaction);
        }

        private void Form1_Click(object sender, EventArgs e)
        {
            if (FlagNewTransaction)
            {
                CreateNewTransaction();
            }

            else if (FlagNewPlace)
            {

                CreateNewPlace();
            }
        }
        #endregion





        #region Start The PetriNet

        /// <summary>
        /// Exceptions from parsing, such as a non-numeric marking, end up here and show the same
        /// message as a wrong count.
        /// </summary>
        private void btnStart_Click(object sender, EventArgs e)
        {
            try
            {
                if (!InitializeMiu0())
                {
                    MessageBox.Show("Wrong Initialize");
                    return;
                }

                StartCheckPetriNetInNewThread();




            }
            catch (Exception)
            {
                MessageBox.Show("Wrong Initialize");
            }

            
        }


        #region Initialize Miu0

        /// <summary>
        /// Text such as "3,2,5" with three places gives Miu0[1]=3, Miu0[2]=2, Miu0[3]=5. A count
        /// other than numberOfPlace fails before any write, and a negative entry fails after the
        /// entries before it were already written.
        /// </summary>
        bool InitializeMiu0()
        {
            int placeNumber = 0;

            if(txtbxInputMiu.Text.Split(',').Length != numberOfPlace)
            {
                return false;
            }
            

            foreach (string t in txtbxInputMiu.Text.Split(','))
            {
                placeNumber++;
                Miu0[placeNumber] = int.Parse(t);
                if(Miu0[placeNumber] < 0)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion Initialize Miu0

        #region Using New Thread

        void StartCheckPetriNetInNewThread()
        {
            Thread T = new Thread(() =>
                {
                    RunInThread();
                });

            T.IsBackground = true;

            T.Start();
        }



        /// <summary>
        /// Invoke runs PetriTree on the UI thread, so this thread only waits. Exceptions raised by
        /// the simulation, such as an empty level or an unknown transition, come back here and
        /// show "Wrong Initialize".
        /// </summary>
        void RunInThread()
        {
            try
            {
                Invoke(new MyDelegate(PetriTree));
                




            }
            catch (Exception)
            {
                MessageBox.Show("Wrong Initialize");
            }
        }
        #endregion Using New Thread

        public delegate void MyDelegate();

        void PetriTree()
        {
            // Method1 Is Enable
            if (lblMethod1.BackColor != BackColor)
            {
                // lblMethod1 starts green and btnChangeMethod swaps its color with lblMethod2,
                // whose color is the form's, so Method1 runs until the first swap and the choice
                // alternates with each press.
                PetriTreeInitialize(Miu0, 600, 30);
            }

            // Method2 Is Enable
            else
            {
                Method2OfPetriNetSimulation(Miu0, 600, 30, 0);
            }

            

        }



        #region Simulate PetriNet With Method1

        int bWidth = 112;
        int bheight = 23;

        int stepX;
        int leftBranches; 

        /// <summary>
        /// Level is the depth of the node being drawn; LevelForCheck, read from txtbxLevel, is the
        /// deepest level that still expands.
        /// </summary>
        int Level;
        int LevelForCheck;


        /// <summary>
        /// With bWidth 112 and 4 transitions, stepX = 28 and leftBranches = 2, so T1 and T2 branch
        /// left and T3 and T4 branch right. With no transitions, the division throws and the run ends
        /// in RunInThread's catch.
        /// </summary>
        void PetriTreeInitialize(int[] miu, int x, int y)
        {
            LevelForCheck = int.Parse(txtbxLevel.Text);

            stepX = bWidth / numberOfTransaction;
            leftBranches = numberOfTransaction / 2;

            // The root gets flag false so it expands, an empty path and depth label 0, and sits
            // one button height below y.
            DrawTreeNode(false, Miu0, x, y + bheight, 0, "");

        }

        /// <summary>
        /// Depth-first reachability tree. Level is the current depth and is restored before
        /// returning. A node is expanded only when its marking came from a legal firing and the
        /// depth allows it. Legal nodes deeper than LevelForCheck are listed with their firing path
        /// transactionPath.
        /// </summary>
        void DrawTreeNode(bool flag, int[] miu, int x, int y, int mio, string transactionPath)
        {
            Button B = DrawMiu(miu, x + 10, y, mio);

            Level++;


            // With LevelForCheck 1 and Level 0 before the root, the root reaches Level 1 and
            // expands; its children reach Level 2 and are leaves, listed when legal.
            if (flag == false && Level <= LevelForCheck)
            {

                TransactionClass T;


                int[] miu2;

                for (int i = 1; i <= numberOfTransaction; ++i)
                {

                    // flag turns true when any place holds fewer tokens than T takes from it,
                    // meaning T was not enabled.
                    // That child is still drawn but never expanded or listed.
                    miu2 = CalculateMiuI(out T, i, miu, ref flag);


                    DrawLines(i, x, y + bheight, T);

                    if (i > leftBranches)
                    {
                        DrawTreeNode(flag, miu2, x + 100, y + 73, mio + 1, transactionPath + "->" + T.Text);
                    }

                    else
                    {
                        DrawTreeNode(flag, miu2, x - 100, y + 73, mio + 1, transactionPath + "->" + T.Text);
                    }

                    // flag is reset so one disabled transition does not block its siblings. With
                    // stepX = 28, later children start 28, 84 and 168 pixels right of the first.
                    flag = false;
                    x += (i * stepX);

                }
            }

            if (Level > LevelForCheck && !flag)
            {




                // B.Text such as "mio2:1,0,3," keeps everything from the colon, giving ":1,0,3,".
                string SubMiu = B.Text.Substring(B.Text.IndexOf(':'));

                // With path "->T1->T2" and countOfmiu 0, the entry reads
                // "mio0::tavali:->T1->T2,Level:2::Miu(Tokens)::1,0,3,".
                SubMiu = "mio" + countOfmiu + "::tavali:" + transactionPath+ ",Level:" + mio + "::Miu(Tokens):" + SubMiu;
                listBox1.Items.Add(SubMiu);

                ++countOfmiu;


            }

            // Restoring Level here keeps sibling subtrees at the same depth.
            --Level;
        }

        /// <summary>
        /// Each place gets old + O - I. For example, 2 tokens with I=1 and O=0 gives 1. A new array
        /// is returned, so the input marking is left unchanged. flag is only ever set to true here,
        /// when a place holds fewer tokens than I, even if O gives them back.
        /// </summary>
        int[] CalculateMiuI(out TransactionClass T, int Number, int[] MiuIminus1, ref bool flag)
        {

            T = Transactions["T" + Number.ToString()];

            int[] miu2 = new int[15];

            for (int i = 1; i <= numberOfPlace; i++)
            {

                miu2[i] = MiuIminus1[i] + (T.O[i] - T.I[i]);

                if (MiuIminus1[i] < T.I[i] && flag == false)
                {
                    flag = true;
                }
            }
            return miu2;
        }

        /// <summary>
        /// Button text is "mio" plus the depth, a colon, then each place's tokens with a comma
        /// after each, such as "mio1:2,0,1,"; DrawTreeNode reads it back for the list.
        /// </summary>
        Button DrawMiu(int[] miu, int x, int y, int mio)
        {
            Button b = new Button();
            b.Location = new Point(x, y);
            b.Size = new Size(bWidth, bheight);

            Controls.Add(b);

            b.Text = "mio" + mio + ":";
            for (int i = 1; i <= numberOfPlace; ++i)
            {
                b.Text += (miu[i] + ",");
            }
            return b;
        }

        void DrawLines(int number, int x, int y, TransactionClass T)
        {
            if (number > leftBranches)
            {
                DrawLine(x, y, T.Text, 100);
            }
            else
            {
                DrawLine(x, y, T.Text, -100);
            }
        }

        void DrawLine(int x, int y, string s, int CarryX)
        {

            Label l = new Label();
            l.Location = new Point(x, y + 10);
            l.Text = s;
            l.Size = new Size(20, 10);

            Controls.Add(l);


            Graphics g = CreateGraphics();

            Pen p = new Pen(Color.Red, 5);

            g.DrawLine(p, x, y, x + CarryX, y + 50);
            p.Dispose();
            g.Dispose();

        }
        #endregion Simulate PetriNet With Method1

        #endregion Start The PetriNet

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            About a = new About();

            a.ShowDialog();
        }

        private void restartProgrammToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Application.Restart();
        }

        private void btnChangeMethod_Click(object sender, EventArgs e)
        {

            Color temp = lblMethod1.BackColor;

            lblMethod1.BackColor = lblMethod2.BackColor;
            lblMethod2.BackColor = temp;
        }

        #region Simulate PetriNet With Method2

        /// <summary>
        /// Fires the listed transitions in order, starting from Miu0, with each marking drawn 30
        /// pixels below the previous one. The first firing of a transition that is not enabled is
        /// drawn and then reported as dead.
        /// </summary>
        void Method2OfPetriNetSimulation(int[] miu, int x, int y, int mio)
        {
        //Variables Initialize
            TransactionClass T;
            // Set by the first disabled firing and never cleared, which is why the loop stops
            // there.
            bool flag = false;
            // miu2 starts as Miu0 itself, but CalculateMiuI returns a new array on each firing, so
            // Miu0 is left unchanged.
            int[] miu2 = miu;
            int numberOfTrans = 0;
            string[] serial;

            // numberOfTrans is the row index; the post-increment draws the first marking at y and
            // leaves the next row at y + 30.
            DrawMiu(miu2, x, y + (numberOfTrans++) * 30, mio);

            serial = txtbxSerialTransaction.Text.Split(',');

            foreach(string t in serial)
            {
                

                
                // Substring(1) drops the first letter, so "t2" and "T2" both fire T2; an entry
                // with a leading space such as " t2" fails to parse.
                miu2 = CalculateMiuI(out T, int.Parse(t.Substring(1)), miu2, ref flag);

                DrawLine(x, y + (numberOfTrans - 1) * 30, t, 0);


                DrawMiu(miu2, x, y + (numberOfTrans++) * 30, mio);


                // Example: P1 holds 1, T1 has I[1]=1 and O[2]=1. Firing t1 gives 0,1; firing t1
                // again finds 0 < 1, draws -1,2 and stops here.
                if(flag == true)
                {
                    MessageBox.Show("This PetriNet Is Dead");
                    return;
                }

                

            }

            MessageBox.Show("This PetriNet Is Alive In This Serial Transaction");


        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// lblMethod1 starts green here, which PetriTree tests to pick Method1, and the form's
        /// Click event is wired to Form1_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.Transaction = new Button();
            this.Place = new Button();
            this.btnStart = new Button();
            this.txtbxInputMiu = new TextBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.lblMethod1 = new Label();
            this.txtbxLevel = new TextBox();
            this.listBox1 = new ListBox();
            this.label4 = new Label();
            this.menuStrip1 = new MenuStrip();
            this.aboutToolStripMenuItem = new ToolStripMenuItem();
            this.restartProgrammToolStripMenuItem = new ToolStripMenuItem();
            this.lblMethod2 = new Label();
            this.txtbxSerialTransaction = new TextBox();
            this.label6 = new Label();
            this.btnChangeMethod = new Button();
            this.flowLayoutPanel1.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.BackColor = SystemColors.ControlLightLight;
            this.flowLayoutPanel1.Controls.Add(this.Transaction);
            this.flowLayoutPanel1.Controls.Add(this.Place);
            this.flowLayoutPanel1.FlowDirection = FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new Point(2, 30);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new Size(52, 102);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // Transaction
            // 
            this.Transaction.Location = new Point(3, 3);
            this.Transaction.Name = "Transaction";
            this.Transaction.Size = new Size(29, 55);
            this.Transaction.TabIndex = 0;
            this.Transaction.Text = "T";
            this.Transaction.UseVisualStyleBackColor = true;
            this.Transaction.Click += new EventHandler(this.Transaction_Click);
            // 
            // Place
            // 
            this.Place.Location = new Point(3, 64);
            this.Place.Name = "Place";
            this.Place.Size = new Size(36, 26);
            this.Place.TabIndex = 1;
            this.Place.Text = "P";
            this.Place.UseVisualStyleBackColor = true;
            this.Place.Click += new EventHandler(this.Place_Click);
            // 
            // btnStart
            // 
            this.btnStart.Location = new Point(56, 65);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new Size(112, 23);
            this.btnStart.TabIndex = 1;
            this.btnStart.Text = "Start";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new EventHandler(this.btnStart_Click);
            // 
            // txtbxInputMiu
            // 
            this.txtbxInputMiu.Location = new Point(56, 39);
            this.txtbxInputMiu.Name = "txtbxInputMiu";
            this.txtbxInputMiu.Size = new Size(112, 20);
            this.txtbxInputMiu.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(53, 24);
            this.label1.Name = "label1";
            this.label1.Size = new Size(175, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Miu0(Initialize Places With Tokens):";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(178)));
            this.label2.Location = new Point(174, 39);
            this.label2.Name = "label2";
            this.label2.Size = new Size(148, 20);
            this.label2.TabIndex = 5;
            this.label2.Text = "Example:3,2,5,6,4,7";
            // 
            // lblMethod1
            // 
            this.lblMethod1.AutoSize = true;
            this.lblMethod1.BackColor = Color.FromArgb(0, 192, 0);
            this.lblMethod1.Location = new Point(-1, 153);
            this.lblMethod1.Name = "lblMethod1";
            this.lblMethod1.Size = new Size(127, 13);
            this.lblMethod1.TabIndex = 8;
            this.lblMethod1.Text = "Method1:LevelForCheck:";
            // 
            // txtbxLevel
            // 
            this.txtbxLevel.Location = new Point(2, 169);
            this.txtbxLevel.Name = "txtbxLevel";
            this.txtbxLevel.Size = new Size(124, 20);
            this.txtbxLevel.TabIndex = 7;
            // 
            // listBox1
            // 
            this.listBox1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.listBox1.FormattingEnabled = true;
            this.listBox1.HorizontalScrollbar = true;
            this.listBox1.Location = new Point(2, 263);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new Size(305, 199);
            this.listBox1.TabIndex = 9;
            // 
            // label4
            // 
            this.label4.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.label4.AutoSize = true;
            this.label4.Location = new Point(2, 248);
            this.label4.Name = "label4";
            this.label4.Size = new Size(52, 13);
            this.label4.TabIndex = 10;
            this.label4.Text = "LivePath:";
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new ToolStripItem[] {
            this.aboutToolStripMenuItem,
            this.restartProgrammToolStripMenuItem});
            this.menuStrip1.Location = new Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new Size(739, 24);
            this.menuStrip1.TabIndex = 11;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new Size(52, 20);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // restartProgrammToolStripMenuItem
            // 
            this.restartProgrammToolStripMenuItem.Name = "restartProgrammToolStripMenuItem";
            this.restartProgrammToolStripMenuItem.Size = new Size(109, 20);
            this.restartProgrammToolStripMenuItem.Text = "Restart Simulator";
            this.restartProgrammToolStripMenuItem.Click += new EventHandler(this.restartProgrammToolStripMenuItem_Click);
            // 
            // lblMethod2
            // 
            this.lblMethod2.AutoSize = true;
            this.lblMethod2.Location = new Point(-1, 192);
            this.lblMethod2.Name = "lblMethod2";
            this.lblMethod2.Size = new Size(153, 13);
            this.lblMethod2.TabIndex = 13;
            this.lblMethod2.Text = "Method2:SerialOfTransactions:";
            // 
            // txtbxSerialTransaction
            // 
            this.txtbxSerialTransaction.Location = new Point(2, 208);
            this.txtbxSerialTransaction.Name = "txtbxSerialTransaction";
            this.txtbxSerialTransaction.Size = new Size(124, 20);
            this.txtbxSerialTransaction.TabIndex = 12;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(178)));
            this.label6.Location = new Point(-2, 231);
            this.label6.Name = "label6";
            this.label6.Size = new Size(142, 20);
            this.label6.TabIndex = 14;
            this.label6.Text = "Example:t1,t2,t5,t6";
            // 
            // btnChangeMethod
            // 
            this.btnChangeMethod.Location = new Point(2, 126);
            this.btnChangeMethod.Name = "btnChangeMethod";
            this.btnChangeMethod.Size = new Size(112, 23);
            this.btnChangeMethod.TabIndex = 15;
            this.btnChangeMethod.Text = "ChangeMethod";
            this.btnChangeMethod.UseVisualStyleBackColor = true;
            this.btnChangeMethod.Click += new EventHandler(this.btnChangeMethod_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(739, 464);
            this.Controls.Add(this.btnChangeMethod);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.lblMethod2);
            this.Controls.Add(this.txtbxSerialTransaction);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.lblMethod1);
            this.Controls.Add(this.txtbxLevel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtbxInputMiu);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Form1";
            this.Text = "PetriNet";
            this.WindowState = FormWindowState.Maximized;
            this.Click += new EventHandler(this.Form1_Click);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }



    }
}
