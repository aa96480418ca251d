/*
 * Sizes a view band inside the mask grid: the band row gets a pixel height, and the row above it
 * is sized so that the band ends at a percentage of the control's actual height.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Teleprompter.View.Components
{
    /// <summary>
    /// Interaction logic for DocumentMasker.xaml
    /// </summary>
    public partial class DocumentMasker : UserControl
    {
        public DocumentMasker()
        {
            this.InitializeComponent();
        }

        //--------------------------
        // 公開メソッド
        //--------------------------
        /// <summary>
        /// マスクの外枠を操作
        /// </summary>
        /// <param name="height"> Viewの高さ </param>
        /// <param name="posRate"> Viewの位置 </param>
        public void SetViewMasker(double height, double posRate)
        {
            // The height is set first because the position calculation subtracts the band height.
            SetViewHeight(height);
            SetViewSignPosition(posRate);
        }
        /// <summary>
        /// マスクの高さを設定
        /// </summary>
        public void SetViewHeight(double height)
        {
            viewRow.Height = new GridLength(height, GridUnitType.Pixel);
        }
        /// <summary>
        /// Viewの位置を比率で設定
        /// </summary>
        public void SetViewSignPosition(double posRate = 50d)
        {
            // Example: posRate 50 gives a rate of 0.5, so with ActualHeight 600 and a band of 100
            // the upper row becomes 200 pixels.
            double rate = posRate * 0.01f;
            // 上マージン = ユーザー設定比率の位置 - Viewの高さ
            var space = new GridLength(ActualHeight * rate - viewRow.Height.Value);
            // A failed assignment, such as a negative height, is ignored and leaves the upper row
            // unchanged.
            try
            {
                viewRowUp.Height = space;
            }
            catch (Exception)
            {

            }
        }

        //--------------------------
        internal double GetViewYPosition()
        {
            // This is the band's top offset, taken from the last layout pass.
            return viewRowUp.ActualHeight;
        }
    }

}
