/*
 * Mirrors System.Diagnostics trace output into this control's text box. The constructor registers
 * a listener in the global Trace.Listeners collection, and the Unloaded handler removes it again.
 * Each write is queued onto the text box's dispatcher, prefixed with the local time and scrolled
 * into view.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Core.GUI {
	/// <summary>
	/// Interaction logic for DiagnosticsOutputView.xaml
	/// </summary>
	public partial class DiagnosticsOutputView : UserControl {
		DiagnosticsTraceListener _traceListener;
		public DiagnosticsOutputView() {
			InitializeComponent();

			_traceListener = new DiagnosticsTraceListener( uxTextOutput );
			Trace.Listeners.Add( _traceListener );

			Unloaded += ( s, a ) => {
				Trace.Listeners.Remove( _traceListener );
			};
		}
		public class DiagnosticsTraceListener : TraceListener {
			TextBoxBase output;
			public DiagnosticsTraceListener( TextBoxBase output ) {
				//Never change this Name easily, which will break the whole diagnostics name
				Name = "Trace";

				this.output = output;
			}

			public override void Write( string message ) {
				Action appendText = () => {
					output.AppendText( string.Format( "[{0}] ", DateTime.Now.ToString() ) );
					output.AppendText( message );
					output.ScrollToEnd();
				};
				// Trace calls can come from any thread, so the append is queued onto the text
				// box's UI thread.
				output.Dispatcher.BeginInvoke( appendText );
			}

			public override void WriteLine( string message ) {
				// Makes one Write call per line, so each line gets one timestamp prefix.
				this.Write( message + Environment.NewLine );
			}
		}
	}
}
