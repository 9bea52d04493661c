using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;

namespace petrinetsimulator
{
    public class TransactionClass : Button
    {
        private Form1 frm;


        private bool flag;
        /// <summary>
        /// Form1.CalculateMiuI reads both arrays for places 1 to numberOfPlace; PlaceClass raises O
        /// and InTransaction raises I.
        /// </summary>
        public int[] I = new int[15];
        public int[] O = new int[15];
        Point RedPoint = new Point();

        public TransactionClass(Form1 frm1)
        {
            frm = frm1;
            this.Size = new Size(29, 55);
        }

        public void Draw()
        {

            Graphics g = frm.CreateGraphics();
            Pen p = new Pen(Color.Blue, 2);

            Point point1,point2;

            // Each pass samples the cursor on both sides of a one-millisecond sleep and joins the
            // two points, so the blue trail follows the mouse until PlaceClass clears the flag.
            while (frm.transactionDrawFlag)
            {



                point1 = frm.PointToClient(Cursor.Position);

                Thread.Sleep(1);

                point2 = frm.PointToClient(Cursor.Position);

                g.DrawLine(p, point1, point2);
            }
            p.Dispose();
            g.Dispose();
        }

        protected override void OnClick(EventArgs e)
        {
            // Clicks while a transition trail is already running are ignored.
            if (frm.transactionDrawFlag == false)
            {
                if (frm.placeDrawFlag)
                {
                    // Array[i] modify in another function
                    frm.placeDrawFlag = false;
                    BigRedPoint(RedPoint.X, RedPoint.Y);
                    InTransaction(frm.PlaceTextName);
                }
                else 
                {
                    frm.TransactionTextName = Text;
                    // Array[i] modify in another function
                    StartingDrawFromTransaction();

                }
            }

            base.OnClick(e);

        }

        protected override void OnMouseEnter(EventArgs e)
        {
            if (flag == false)
            {
                flag = true;
                frm.RedPoint = frm.PointToClient(Cursor.Position);
                RedPoint = frm.RedPoint;
            }
            
            base.OnMouseEnter(e);
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            flag = false;

            base.OnMouseLeave(e);
        }

        void InTransaction(string PlaceName)
        {
            // PlaceName "P2" gives 2, so two arcs from P2 make this transition need two tokens
            // there before it is enabled.
            int number = int.Parse(PlaceName.Substring(1));
            I[number]++;
            frm.TransactionTextName = "";
            frm.PlaceTextName = "";


        }

        void StartingDrawFromTransaction()
        {
            frm.transactionDrawFlag = true;

            Thread thread = new Thread(() =>
                {
                    Draw();
                });

            thread.IsBackground = true;

            thread.Start();
        }


        /// <summary>
        /// The offsets -10 and -10 put the mark near the cursor point captured on mouse enter.
        /// </summary>
        void BigRedPoint(int x, int y)
        {

            Graphics g = frm.CreateGraphics();

            Brush brush = new SolidBrush(Color.Red);

            g.FillEllipse(brush, x - 10, y - 10, 15, 15);
            brush.Dispose();
            g.Dispose();
        }



    }
}
