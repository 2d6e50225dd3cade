/*
 * Code-behind for a user control that shows span, mouse and cursor frequencies as text. Each
 * property setter stores its value and rewrites its label through FrequencyStringConverter, so a
 * label always shows the last value assigned.
 */
using System;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using MitaLor.SpectrumPC.Infrastructure.Converters;

namespace MitaLor.SpectrumPC.Infrastructure.Controls
{
	/// <summary>
	/// Interaction logic for GraphSpanIndicator.xaml
	/// </summary>
	public partial class GraphSpanIndicator : UserControl
	{
        protected double span;
        protected double mousePos;
        protected double cursorPos;

        public double Span
        {
            get { return span; }
            set
            {
                // Writing the field alone would leave the label stale. For example, 2e6 shows
                // "Span: 2.000000 MHz".
                span = value;
                lblSpan.Text = "Span: " + FrequencyStringConverter.Convert(span);
            }
        }

        public double MousePos
        {
            get { return mousePos; }
            set
            {
                mousePos = value;
                lblMouse.Text = "Mouse: " + FrequencyStringConverter.Convert(mousePos);
            }
        }

        public double CursorPos
        {
            get { return cursorPos; }
            set
            {
                cursorPos = value;
                // Unlike the other two labels, the cursor text carries no prefix.
                lblCursor.Text = FrequencyStringConverter.Convert(cursorPos);
            }
        }

		public GraphSpanIndicator()
		{
            // Fields are set directly because the named labels exist only after
            // InitializeComponent. Until a setter runs, the labels keep their XAML text.
            this.span = 0;
            this.mousePos = 0;
            this.cursorPos = 0;
			this.InitializeComponent();
			
		}
	}
}
