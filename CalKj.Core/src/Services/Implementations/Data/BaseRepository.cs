#region Usings

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CalKj.Core.Extensions;
using CalKj.Core.Helpers;
using CalKj.Core.Models;
using CalKj.Core.Models.Messages;
using CalKj.Core.Services.Contracts;
using CalKj.Core.Services.Contracts.Data;
using CalKj.Core.Utilities;
using SQLite;
using TinyMessenger;

#endregion

namespace CalKj.Core.Services.Implementations.Data
{
	public abstract class BaseRepository<T> : IBaseRepository<T>
		where T : BaseDataObject, new()
	{
		#region Constants and Fields

		protected readonly AsyncLock Locker = new AsyncLock();

		private static readonly IDictionary<Type, IEnumerable<PropertyInfo>> _propertyList = new ConcurrentDictionary<Type, IEnumerable<PropertyInfo>>();
		protected readonly ISQLite SQLiteConnection;
		protected readonly ITinyMessengerHub MessengerHub;
		private TinyMessageSubscriptionToken _messageToken;

		protected SQLiteAsyncConnection Database;

		#endregion

		#region Constructors

		protected BaseRepository(ISQLite connection, ITinyMessengerHub messengerHub)
		{
			SQLiteConnection = connection;
			MessengerHub = messengerHub;

			using (new PerfTimerLogger($"Get database connection for {typeof(T)}"))
			{
				Database = SQLiteConnection.GetAsyncConnection();
			}

			_messageToken = MessengerHub.Subscribe<RefreshDatabaseConnectionsMessage>((message) =>
			{
				using (new PerfTimerLogger($"Refreshing database connection for {typeof(T)}"))
				{
					Database = SQLiteConnection.GetAsyncConnection();
				}
			});
		}
		#endregion

		#region Protected Instance Methods

		public virtual async Task InitialiseDatabase()
		{
			var name = typeof(T).ToString();
			var objectType = name.Substring(name.LastIndexOf(".", StringComparison.OrdinalIgnoreCase) + 1);
			using (new PerfTimerLogger($"InitialiseDatabase '{objectType}'"))
			{
				await Database.CreateTableAsync<T>();
			}
		}

		private void SetUpdatedTimestamps(T item, DateTime date)
		{
			if (item != null) item.UpdatedAt = date;
		}

		private void SetUpdatedTimestamps(T item) => SetUpdatedTimestamps(item, DateUtils.CurrentDateTime());

		private void SetNewTimestamps(T item, DateTime date)
		{
			if (item != null) item.CreatedAt = item.UpdatedAt = date;
		}

		private void SetNewTimestamps(T item) => SetNewTimestamps(item, DateUtils.CurrentDateTime());

		// This method is static because we WANT the 'side-effect' of the _propertyList dictionary being populated
		// for future use
		protected static void SetItemUtcDates(T item)
		{
			// Determine the properties on the object being saved
			var itemType = item.GetType();

			// Cache the properties of the type for future iterations
			if (!_propertyList.ContainsKey(itemType))
			{
				var myProps = itemType.GetProperties(BindingFlags.Public | BindingFlags.FlattenHierarchy);
				var dateProps = new List<PropertyInfo>();
				foreach (var myProp in myProps)
				{
					// Find the DateTime / DateTime? properties
					if (myProp.PropertyType != typeof(DateTime) && myProp.PropertyType != typeof(DateTime?))
					{
						continue;
					}

					// Exclude read-only properties
					if (!(myProp.CanWrite && myProp.CanRead))
					{
						continue;
					}

					// Exclude properties without a getter - not sure that'd we'd ever get one of thse to test
					var mildyInsaneCheck = myProp.GetGetMethod();
					if (mildyInsaneCheck == null)
					{
						continue;
					}

					// Exclude properties without a setter - not sure that'd we'd ever get one of thse to test
					var mildyInsaneCheck2 = myProp.GetSetMethod();
					if (mildyInsaneCheck2 == null)
					{
						continue;
					}

					dateProps.Add(myProp);
				}

				_propertyList[itemType] = dateProps;
			}

			foreach (var prop in _propertyList[itemType])
			{
				// Force the DateTimeKind on that property to make them UTC
				prop.SpecifyUtcDateKind(item);
			}
		}

		protected static void SetItemLocalDates(T item)
		{
			if (item == null) return;

			// Determine the properties on the object being saved
			var itemType = item.GetType();

			// Cache the properties of the type for future iterations
			if (!_propertyList.ContainsKey(itemType))
			{
				var myProps = itemType.GetProperties(BindingFlags.Public | BindingFlags.FlattenHierarchy);
				var dateProps = new List<PropertyInfo>();
				foreach (var myProp in myProps)
				{
					// Find the DateTime / DateTime? properties
					if (myProp.PropertyType != typeof(DateTime) && myProp.PropertyType != typeof(DateTime?))
					{
						continue;
					}

					// Exclude read-only properties
					if (!(myProp.CanWrite && myProp.CanRead))
					{
						continue;
					}

					// Exclude properties without a getter - not sure that'd we'd ever get one of thse to test
					var mildyInsaneCheck = myProp.GetGetMethod();
					if (mildyInsaneCheck == null)
					{
						continue;
					}

					// Exclude properties without a setter - not sure that'd we'd ever get one of thse to test
					var mildyInsaneCheck2 = myProp.GetSetMethod();
					if (mildyInsaneCheck2 == null)
					{
						continue;
					}

					dateProps.Add(myProp);
				}

				if (!_propertyList.ContainsKey(itemType))
				{
					try
					{
						_propertyList.Add(itemType, dateProps);
					}
					catch (Exception e)
					{
						Logging.Log($"ERROR ADDING SET LOCAL DATE PROPERTY: type='{itemType}' {e}");
					}
				}
			}

			foreach (var prop in _propertyList[itemType])
			{
				// Force the DateTimeKind on that property to make them Local
				prop.SpecifyLocalDateKind(item);
			}
		}
		#endregion

		public virtual async Task<int> CountAllRows(CancellationToken cancellationToken = default)
		{
			return await Database.Table<T>().CountAsync();
		}

		public virtual async Task<int> DeleteAllRows(CancellationToken cancellationToken = default)
		{
			return await Database.DeleteAllAsync<T>();
		}

		public virtual async Task<int> DeleteSingleRow(Guid primaryKey, CancellationToken cancellationToken = default)
		{
			return await Database.DeleteAsync<T>(primaryKey);
		}

		public virtual async Task<T> InsertOrReplace(T item)
		{
			SetItemUtcDates(item);
			await Database.InsertOrReplaceAsync(item);

			return item;
		}

		public virtual async Task<IList<T>> InsertOrReplace(IList<T> items)
		{
			foreach (var item in items)
			{
				await InsertOrReplace(item);
			}

			return items;
		}

		public virtual async Task<Guid> InsertOrUpdate(T item)
		{
			var id = item.Id;
			if (id.Equals(default(Guid)))
			{
				// No primary key, so insert!
				item.Id = Guid.NewGuid();
				SetNewTimestamps(item);
				SetItemUtcDates(item);
				await Database.InsertAsync(item);
			}
			else
			{
				// Existing primary key, so update!
				SetUpdatedTimestamps(item);
				SetItemUtcDates(item);
				await Database.UpdateAsync(item);
			}

			// Return the PrimaryKey!
			return item.Id;
		}

		public virtual async Task<IList<T>> InsertOrUpdate(IList<T> items)
		{
			foreach (var item in items)
			{
				item.Id = await InsertOrUpdate(item);
			}

			return items;
		}

		public virtual async Task<IList<T>> Query(string sql, CancellationToken cancellationToken = default)
		{
			var results = await Database.QueryAsync<T>(sql);

			// Honestly not sure why SQLite doesn't always return not-UTC or local dates... but it doesn't!
			// so set the DatetimeKind to Local here
			foreach (var item in results)
			{
				SetItemLocalDates(item);
			}

			return results;
		}

		public virtual async Task<IList<T>> SelectAllRows(CancellationToken cancellationToken = default)
		{
			var results = await Database.Table<T>().ToListAsync();

			// Honestly not sure why SQLite doesn't always return not-UTC or local dates... but it doesn't!
			// so set the DatetimeKind to Local here
			foreach (var item in results)
			{
				SetItemLocalDates(item);
			}

			return results;
		}

		public virtual async Task<T> SelectFirstRow(CancellationToken cancellationToken = default)
		{
			var result = await Database.Table<T>().FirstOrDefaultAsync();

			// Honestly not sure why SQLite doesn't always return not-UTC or local dates... but it doesn't!
			// so set the DatetimeKind to Local here
			SetItemLocalDates(result);

			return result;
		}


		public virtual async Task<T> SelectSingleRow(Guid primaryKey, CancellationToken cancellationToken = default)
		{
			var result = await Database.FindAsync<T>(primaryKey);

			// Honestly not sure why SQLite doesn't always return not-UTC or local dates... but it doesn't!
			// so set the DatetimeKind to Local here
			SetItemLocalDates(result);

			return result;
		}

		public void Dispose()
		{
			Logging.Log($"{GetType()} Dispose()");
		}

	}
}
