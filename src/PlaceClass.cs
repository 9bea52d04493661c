/*
 * Represents a place as a button that starts or ends a hand-drawn arc. Clicked with no trail
 * running, it records its name and starts a background thread drawing a blue trail after the
 * cursor until a transition is clicked. Clicked while a transition's trail runs, it ends that
 * trail, marks the entry point red and adds one to that transition's O entry for this place. Mouse
 * enter saves the cursor point once per hover for that mark.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;

namespace petrinetsimulator
{
    public class PlaceClass : Button
    {
        private Form1 frm;
        
        /// <summary>
        /// Cursor point in form coordinates saved when the mouse last entered this place; the red
        /// mark is drawn near it.
        /// </summary>
        Point RedPoint = new Point();


        /// <summary>
        /// True while the cursor is inside, so the point is saved only on the first enter of each
        /// hover.
        /// </summary>
        bool flag;
        public PlaceClass(Form1 frm1)
        {
            frm = frm1;
            this.Size = new Size(36, 26);
        }

        /// <summary>
        /// Same trail loop as TransactionClass.Draw, which a transition click ends by clearing
        /// placeDrawFlag.
        /// </summary>
        public void Draw()
        {



            Graphics g = frm.CreateGraphics();
            Pen p = new Pen(Color.Blue, 2);

            Point point1, point2;

            while (frm.placeDrawFlag)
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
            // While a place trail is already running, clicking any place does nothing, so the
            // trail goes on until a transition is clicked.
            if (frm.placeDrawFlag == false)
            {
                if (frm.transactionDrawFlag)
                {
                    // Array[i] modify in another function
                    frm.transactionDrawFlag = false;
                    BigRedPoint(RedPoint.X, RedPoint.Y);
                    frm.PlaceTextName = Text;
                    OutTransaction(frm.TransactionTextName);
                }
                else
                {
                    frm.PlaceTextName = Text;
                    // Array[i] modify in another function
                    StartingDrawFromPlace();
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

        void OutTransaction(string TransactionName)
        {
            // The place's own number: for "P3" this is 3, so ending a T1 trail on P3 twice leaves
            // T1.O[3] at 2.
            int number = int.Parse(Text.Substring(1));
            frm.Transactions[TransactionName].O[number]++;
            frm.TransactionTextName = "";
            frm.PlaceTextName = "";
        }

        void StartingDrawFromPlace()
        {
            frm.placeDrawFlag = true;
            Thread thread = new Thread(() =>
                {
                    Draw();
                });

            thread.IsBackground = true;
            thread.Start();
        }

        void BigRedPoint(int x, int y)
        {

            Graphics g = frm.CreateGraphics();

            Brush b = new SolidBrush(Color.Red);

            g.FillEllipse(b, x - 10, y - 10, 15, 15);
            b.Dispose();
            g.Dispose();
        }


    }
}
