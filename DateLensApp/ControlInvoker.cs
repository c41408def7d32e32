/*
 * Runs delegate calls on the UI thread of a wrapped control: Invoke stores each call and its
 * arguments in a synchronized queue and posts ControlInvoke, which pops one entry per post and
 * runs it.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace DateLensApp
{
	public class ControlInvoker
	{
		class MethodCall
		{
			public MethodCallInvoker invoker;
			public object[] arguments;
			public MethodCall(MethodCallInvoker invoker, object[] arguments)
			{
				this.invoker = invoker;
				this.arguments = arguments;
			}
		}

		Control control;
		Queue argumentInvokeList = Queue.Synchronized(new Queue());

		public ControlInvoker(Control control)
		{
			this.control = control;
		}

		public void Invoke(MethodCallInvoker invoker, params object[] arguments)
		{
			argumentInvokeList.Enqueue(new MethodCall(invoker, arguments));
			control.BeginInvoke(new EventHandler(this.ControlInvoke));
		}

		private void ControlInvoke(object sender, EventArgs e)
		{
			// One post per enqueue keeps queue entries and callbacks paired, so calls run in the
			// order they were posted.
			MethodCall methodCall = (MethodCall)argumentInvokeList.Dequeue();

			methodCall.invoker(methodCall.arguments);
		}

	}
}
