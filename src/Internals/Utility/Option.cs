/*
 * Minimal optional-value wrapper used to return an update or a setup path that may be absent.
 */
using System;

namespace FlareNet.Core.Internals.Utility
{
	internal struct Option<T>
	{
		public static Option<T> None => default(Option<T>);

		public static Option<T> Some(T obj)
		{
			return new Option<T>(obj);
		}

		private Option(T value)
		{
			_value = value;
		}

		private readonly T _value;

		/// <summary>
		/// Presence is a null check, so None, default and Some(null) all report no value, and
		/// reading Value then throws.
		/// </summary>
		public bool HasValue => _value != null;

		public T Value
		{
			get
			{
				if (!HasValue)
					throw new InvalidOperationException();

				return _value;
			}
		}

		public override string ToString()
		{
			if (!HasValue)
				return "No value";

			return Value.ToString();
		}

		public static implicit operator Option<T>(T value)
		{
			return new Option<T>(value);
		}
	}
}
