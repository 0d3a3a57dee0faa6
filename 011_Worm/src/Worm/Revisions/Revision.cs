/*
 * Stores snapshots of mapped objects as JSON rows keyed by the type's full name and the object's
 * id. Write puts the revisable fields into a name-sorted dictionary, so equal values give
 * identical text and SaveIfChanged can compare with the latest revision's Data as plain strings;
 * SaveOnDelete writes every time, with IsDeleted set. DbObject goes the other way, resolving the
 * type from ObjectType, filling a fresh object from the JSON and keeping it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Worm.Authentication;

namespace Worm.Revisions {
	/// <summary>One saved state of an object: its mapped values (but the identity and NonRevisableFields) as JSON.</summary>
	[DbTable("Revision")]
	public class Revision : DbObject<Revision> {
		/// <summary>
		/// Filled once by the DbObject getter and not rebuilt if Data changes afterwards.
		/// </summary>
		private IDbObject _dbObject;

		[DbField(200, FieldFlags.Indexed)]
		public string ObjectType { get; set; }

		[DbField(FieldFlags.Indexed)]
		public int ObjectId { get; set; }

		[DbField]
		public DateTime CreatedDate { get; set; }

		[DbField(100)]
		public string CreatedBy { get; set; }

		/// <summary>The date the revised value holds from (set by the user).</summary>
		[DbField(FieldFlags.Nullable)]
		public DateTime? ExpirationDate { get; set; }

		[DbField(500)]
		public string Description { get; set; }

		[DbField]
		public bool IsDeleted { get; set; }

		[DbField(FieldFlags.Clob)]
		public string Data { get; set; }

		/// <summary>A new object of the revised type holding the revision's values.</summary>
		public IDbObject DbObject {
			get {
				if (_dbObject != null || Data == null)
					return _dbObject;
				Type type = TypeResolver.ResolveType(ObjectType);
				// An unresolvable type gives null without caching, so each read tries again.
				if (type == null)
					return null;
				TableAdapter adapter = Factory.GetTableAdapter(type);
				IDbObject obj = adapter.CreateObject();
				Dictionary<string, JsonElement> values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(Data);
				// Only writable fields present in the JSON are set; any other field keeps the new
				// object's default.
				foreach (FieldDef f in adapter.Fields.Where(f => f.CanWrite && values.ContainsKey(f.Name)))
					f.SetValue(obj, values[f.Name].Deserialize(f.Type));
				return _dbObject = obj;
			}
		}

		public static DbSet<Revision> Load(IDbObject dbObject) {
			string type = dbObject.GetType().FullName;
			int id = dbObject.Id;
			// All revisions of this exact type and id, in Id order.
			return Where(r => r.ObjectType == type && r.ObjectId == id).OrderBy(r => r.Id).Load();
		}

		private static string Serialize(IDbObject dbObject) {
			// Sorted keys keep the JSON text stable, which the string comparison in Write relies
			// on.
			var values = new SortedDictionary<string, object>();
			foreach (FieldDef f in dbObject.GetRevisableFields())
				values[f.Name] = f.GetValue(dbObject);
			return JsonSerializer.Serialize(values);
		}

		private static Result Write(IDbObject dbObject, string createdBy, string description, bool isDeleted, bool onlyIfChanged) {
			var result = new Result();
			try {
				string data = Serialize(dbObject);
				string type = dbObject.GetType().FullName;
				int id = dbObject.Id;
				// Compares with the revision of highest Id; with none, Get gives null, which never
				// equals the data, so the first revision is always written.
				if (onlyIfChanged && Where(r => r.ObjectType == type && r.ObjectId == id).OrderByDesc(r => r.Id).Get()?.Data == data)
					return result;
				IUser user = Session.LoggedUser;
				return result.Append(new Revision {
					ObjectType = type, ObjectId = id, Data = data, IsDeleted = isDeleted, Description = description,
					CreatedDate = DateTime.Now, CreatedBy = createdBy ?? user?.LoginName
				}.Save());
			}
			catch (Exception ex) {
				// Exceptions become errors in the result instead of propagating to the caller.
				return result.AddError(ex);
			}
		}

		/// <summary>Writes a revision when the object's values differ from its last revision.</summary>
		public static Result SaveIfChanged(IDbObject dbObject, string createdBy = null, string description = null) =>
			Write(dbObject, createdBy, description, false, true);

		/// <summary>Writes the last state of a deleted object.</summary>
		public static Result SaveOnDelete(IDbObject dbObject, string createdBy = null, string description = null) =>
			Write(dbObject, createdBy, description, true, false);
	}
}
