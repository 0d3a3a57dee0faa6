/*
 * Declares the column mapping of a class member: an optional column name, size, scale and
 * FieldFlags, each settable by a constructor or as a named property.
 */
using System;

namespace Worm {
	/// <summary>Maps a field or property to a column (name defaults to the member's name without a leading '_').</summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class DbFieldAttribute : Attribute {
		public string Name { get; set; }
		public int Size { get; set; }
		public int Scale { get; set; }
		public FieldFlags Flags { get; set; }

		/// <summary>
		/// Each constructor sets only what it takes; the rest stay null, zero or the default flags.
		/// </summary>
		public DbFieldAttribute() { }
		public DbFieldAttribute(FieldFlags flags) { Flags = flags; }
		public DbFieldAttribute(int size) { Size = size; }
		public DbFieldAttribute(int size, FieldFlags flags) { Size = size; Flags = flags; }
		public DbFieldAttribute(int size, int scale) { Size = size; Scale = scale; }
		public DbFieldAttribute(int size, int scale, FieldFlags flags) { Size = size; Scale = scale; Flags = flags; }
		public DbFieldAttribute(string name) { Name = name; }
		public DbFieldAttribute(string name, FieldFlags flags) { Name = name; Flags = flags; }
		public DbFieldAttribute(string name, int size) { Name = name; Size = size; }
		public DbFieldAttribute(string name, int size, FieldFlags flags) { Name = name; Size = size; Flags = flags; }
		/// <summary>
		/// No constructor takes name, size, scale and flags together; Flags can then be set as a
		/// named argument.
		/// </summary>
		public DbFieldAttribute(string name, int size, int scale) { Name = name; Size = size; Scale = scale; }
	}
}
