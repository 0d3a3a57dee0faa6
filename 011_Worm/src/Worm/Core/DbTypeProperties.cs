namespace Worm.Core {
	/// <summary>How a CLR type is stored by a provider: DbType, SQL type, default, size and scale.</summary>
	public class DbTypeProperties {
		public int DbType { get; }
		public string SqlType { get; }
		public object DefaultValue { get; }
		public int Size { get; }
		public int Scale { get; }
		public IValueConverter Converter { get; }

		public DbTypeProperties(int dbType, string sqlType, object defaultValue, int size = 0, int scale = 0) {
			DbType = dbType;
			SqlType = sqlType;
			DefaultValue = defaultValue;
			Size = size;
			Scale = scale;
		}

		public DbTypeProperties(int dbType, string sqlType, object defaultValue, IValueConverter converter)
			: this(dbType, sqlType, defaultValue) {
			Converter = converter;
		}
	}
}
