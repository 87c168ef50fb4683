/*
 * Runs the stored action on each Dispose call; a null action makes Dispose a no-op.
 */
using System;

namespace System.Reactive.Disposables
{
	public class Disposable : IDisposable
	{
		internal Action dispose;

		public static IDisposable Create (Action act) {
			return new Disposable { dispose = act };
		}

		public void Dispose () {
			if (dispose != null) {
				dispose ();
			}
		}
	}
}
