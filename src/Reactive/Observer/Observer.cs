/*
 * Builds observers from delegates; each notification runs its delegate only when it is set, so an
 * omitted handler makes that notification a no-op.
 */
using System;

namespace System.Reactive
{

	public static class Observer 
	{
        public static IObserver<T> Create<T>(Action<T> onNext, Action<Exception> onError, Action onCompleted)  
		{
			return new Observer <T> { onNext = onNext, onCompleted = onCompleted, onError = onError };
		}

		/// <summary>
		/// The shorter overloads pass null for each handler they omit.
		/// </summary>
		public static IObserver<T> Create<T> (Action<T> onNext, Action onCompleted) 
		{
			return Create<T>(onNext, null, onCompleted);
		}

		public static IObserver<T> Create<T> (Action<T> onNext, Action<Exception> onError) 
		{
			return Create<T>(onNext, onError, null);
		}

		public static IObserver<T> Create<T> (Action<T> onNext)
		{
			return Create<T>(onNext, null, null);
		}
	}

	/// <summary>
	/// The fields are public so the factory can fill them with an object initializer, and they can
	/// be replaced after creation.
	/// </summary>
	internal class Observer<T> : IObserver<T>
	{
		public Action<T> onNext;
		public Action onCompleted;
		public Action<Exception> onError;

		public void OnNext (T x) {
			if (onNext != null)
				onNext (x);
		}

		public void OnCompleted () {
			if (onCompleted != null)
				onCompleted ();
		}

		public void OnError (Exception e) {
			if (onError != null)
				onError (e);
		}
	}

}
