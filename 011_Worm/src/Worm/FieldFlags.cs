using System;

namespace Worm {
	/// <summary>
	/// How a mapped member is stored and treated. Aliases name the same bit. Bits the ORM acts on:
	/// Required (validated on save), Unique, Nullable, Indexed, NotUpdate (written on insert only),
	/// Clob, SaveNull (the type's default is saved as NULL), Identity. The rest (Immutable, ReadOnly...)
	/// are read by the UI and the modules.
	/// </summary>
	[Flags]
	public enum FieldFlags {
		None = 0,
		Id = 1,
		Required = 2,
		NotNull = Required,
		Mandatory = 1 << 26,
		NotEmpty = Required,
		Unique = 4,
		Nullable = 8,
		AllowNull = Nullable,
		AllowDbNull = Nullable,
		Null = Nullable,
		Optional = 16,
		Indexed = 32,
		Index = Indexed,
		Immutable = 64,
		ReadOnly = 128,
		Readonly = ReadOnly,
		Clob = 256,
		Int = 512,
		Private = 1 << 10,
		Protected = 1 << 11,
		Safe = 1 << 12,
		View = 1 << 13,
		System = 1 << 14,
		ClientSetOnly = 1 << 15,
		SaveNull = 1 << 16,
		Foreign = 1 << 17,
		ForeignKey = Foreign,
		Sure = 1 << 18,
		Override = 1 << 19,
		Object = 1 << 20,
		MasterId = 1 << 21,
		Serializable = 1 << 22,
		Replicable = 1 << 23,
		Description = 1 << 24,
		NotUpdate = 1 << 25,
		Identity = 1 << 30
	}
}
