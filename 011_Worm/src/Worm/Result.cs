/*
 * Collects an operation's messages in an observable list and derives its state from them on every
 * read: it fails as soon as any message is an Error, so warnings and infos never make it fail. The
 * Add methods return the same instance so calls chain, while Append and the + operator merge other
 * results into it, keeping the first non-null Data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Worm {
	/// <summary>The outcome of an operation: its errors, warnings and infos, and an optional Data value.</summary>
	public class Result {
		public ObservableCollection<ResultMessage> Messages { get; } = new ObservableCollection<ResultMessage>();

		/// <summary>
		/// Subscriptions go straight to the Messages collection, so a handler sees each message as
		/// it is added.
		/// </summary>
		public event NotifyCollectionChangedEventHandler MessagesCollectionChanged {
			add => Messages.CollectionChanged += value;
			remove => Messages.CollectionChanged -= value;
		}

		public object Data { get; set; }

		public bool Fail => Messages.Any(m => m.Type == ResultMessageType.Error);
		public bool Succeed => !Fail;
		public bool HasMessages => Messages.Count > 0;
		/// <summary>
		/// A new list on every read; changing it does not touch Messages.
		/// </summary>
		public List<ResultMessage> Errors => Messages.Where(m => m.Type == ResultMessageType.Error).ToList();

		private Result Add(ResultMessageType type, string propertyName, string text) {
			Messages.Add(new ResultMessage(type, propertyName, text));
			return this;
		}

		public Result AddError(string text) => Add(ResultMessageType.Error, null, text);
		public Result AddError(string propertyName, string text) => Add(ResultMessageType.Error, propertyName, text);

		/// <summary>Adds the exception's message and those of its inner exceptions.</summary>
		public Result AddError(Exception exception) {
			// Walks the InnerException chain, so an exception wrapping two inner ones adds three
			// errors, each named by its exception type; a null exception adds none.
			for (Exception e = exception; e != null; e = e.InnerException)
				Add(ResultMessageType.Error, e.GetType().Name, e.Message);
			return this;
		}

		public Result AddWarning(string text) => Add(ResultMessageType.Warning, null, text);
		public Result AddWarning(string propertyName, string text) => Add(ResultMessageType.Warning, propertyName, text);
		public Result AddInfo(string text) => Add(ResultMessageType.Info, null, text);
		public Result AddInfo(string propertyName, string text) => Add(ResultMessageType.Info, propertyName, text);

		/// <summary>Adds the other result's messages; its Data is taken when this one has none.</summary>
		public Result Append(Result other) {
			// Appending nothing or itself leaves the result as it is.
			if (other == null || ReferenceEquals(other, this))
				return this;
			foreach (ResultMessage m in other.Messages.ToList())
				Messages.Add(m);
			// Data already set is kept, so the first non-null Data wins.
			if (Data == null)
				Data = other.Data;
			return this;
		}

		public Result Append(IEnumerable<Result> others) {
			foreach (Result other in others.ToList())
				Append(other);
			return this;
		}

		public static Result operator +(Result left, Result right) {
			// A null left side becomes a new Result, so null + r copies r; otherwise left itself
			// is changed and returned.
			return (left ?? new Result()).Append(right);
		}

		public override string ToString() {
			return string.Join(Environment.NewLine, Messages.Select(m => m.ToString()));
		}
	}
}
