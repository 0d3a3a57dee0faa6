using System;
using System.Diagnostics;
using System.IO;

namespace Worm.Attachments {
	/// <summary>A file attached to an object, kept in the database.</summary>
	[DbTable("Attachment")]
	public class Attachment : DbObject<Attachment> {
		private IDbObject _dbObject;

		public Attachment() { }

		public Attachment(IDbObject dbObject, string fileName) {
			DbObject = dbObject;
			FileName = fileName;
			CreatedDate = DateTime.Now;
		}

		/// <summary>The object the file is attached to (loaded by ObjectType and ObjectId).</summary>
		public IDbObject DbObject {
			get {
				if (_dbObject == null && ObjectId > 0 && TypeResolver.ResolveType(ObjectType) is Type type)
					_dbObject = Factory.GetTableAdapter(type).GetObjectById(ObjectId, false) as IDbObject;
				return _dbObject;
			}
			set {
				_dbObject = value;
				ObjectType = value?.GetType().FullName;
				ObjectId = value?.Id ?? 0;
			}
		}
		[DbField(200, FieldFlags.Indexed)]
		public string ObjectType { get; set; }

		[DbField(FieldFlags.Indexed)]
		public int ObjectId { get; set; }

		[DbField(260)]
		public string FileName { get; set; }

		[DbField(20)]
		public string Extension { get; set; }

		[DbField(500)]
		public string Description { get; set; }

		[DbField]
		public DateTime CreatedDate { get; set; }

		[DbField(FieldFlags.Clob)]
		public byte[] Data { get; set; }

		/// <summary>The query of the object's attachments.</summary>
		public static DbObjectSelector<Attachment> Select(IDbObject dbObject) {
			string type = dbObject.GetType().FullName;
			int id = dbObject.Id;
			return Where(a => a.ObjectType == type && a.ObjectId == id);
		}

		public static DbSet<Attachment> Load(IDbObject dbObject) => dbObject.IsNew ? new DbSet<Attachment>() : Select(dbObject).Load();

		/// <summary>A new attachment of the object holding the file's contents.</summary>
		public static Attachment Create(IDbObject dbObject, string path) {
			return new Attachment {
				ObjectType = dbObject.GetType().FullName, ObjectId = dbObject.Id, FileName = Path.GetFileName(path),
				Extension = Path.GetExtension(path), Data = File.ReadAllBytes(path), CreatedDate = DateTime.Now
			};
		}

		/// <summary>Writes the file to the temporary folder and opens it with its program.</summary>
		public string OpenFile() {
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "_" + (FileName ?? "plik" + Extension));
			File.WriteAllBytes(path, Data ?? new byte[0]);
			Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
			return path;
		}

		public override string ToString() => FileName;
	}
}
