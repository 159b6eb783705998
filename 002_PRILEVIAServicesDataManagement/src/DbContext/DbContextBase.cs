using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using PRILEVIA.Define.Domain.Entities;
using PRILEVIA.Define.Domain.Types;
using PRILEVIA.NetExtension.Extensions;
using PRILEVIA.Services.DataManagement.Converters;

namespace PRILEVIA.Services.DataManagement.DbContext
{
    /// <summary>
    /// Базовый контекст базы данных.
    /// </summary>
    public abstract class DbContextBase : Microsoft.EntityFrameworkCore.DbContext
    {
        #region Приватные поля

        /// <summary>
        /// True - контекст БД освобожден.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Объект для синхронизации запросов к БД при асинхронных вызовах.
        /// </summary>
        public object SyncRoot { get; } = new object();

        #endregion Приватные поля

        #region Свойства

        /// <summary>
        /// Соединение с БД в памяти.
        /// </summary>
        protected DbConnection Connection { get; init; }

        #endregion Свойства

        #region Приватные методы

        /// <summary>
        /// Возвращает соединение с БД (используется при создании команд для непосредственных обращений к Sqlite)
        /// </summary>
        private DbConnection GetDbConnection()
        {
            // The in-memory context returns its own kept-alive connection; the disk context
            // returns the one EF created from the file path.
            return Connection ?? Database.GetDbConnection();
        }

        #endregion Приватные методы

        #region Защищенные методы

        /// <summary>
        /// Выполняет настройку и конфигурирование сущности.
        /// </summary>
        /// <typeparam name="T">Класс сущности БД.</typeparam>
        /// <param name="entity">Сущность, ассоциированная с таблицей БД, к которой предоставляется доступ через данный DbContext.</param>
        /// <param name="tableName">Имя таблицы соответствующей сущности.</param>
        protected void ConfigureEntity<T>(EntityTypeBuilder<T> entity, string tableName) where T : class
        {
            // Table names are set explicitly so that renaming an entity class does not rename its
            // table.
            entity.ToTable(tableName);

            // Настройка отображаемых свойств сущности.
            foreach (var propInfo in typeof(T).GetProperties().Where(x => x.GetCustomAttribute<NotMappedAttribute>() == null))
            {
                // Nullable and non-nullable forms of a type get the same column setup, since the
                // check uses the underlying type.
                var type = propInfo.PropertyType.SkipNullable();
                var name = propInfo.Name;

                #region Настройка типа столбца

                if (type == typeof(DateTime))
                {
                    // DateTime values are stored as text, so ordering and comparison in SQL follow
                    // the text form.
                    entity.Property(name).HasColumnType(DbTypes.DateTime);
                }
                else if (type == typeof(bool))
                {
                    entity.Property(name).HasColumnType(DbTypes.Bool);
                }
                else if (type == typeof(decimal) || type == typeof(Money))
                {
                    // Money gets the same DECIMAL column as decimal; the converter below turns it
                    // into a decimal value.
                    entity.Property(name).HasColumnType(DbTypes.Decimal);
                }

                #endregion  // Настройка типа столбца.

                #region Настройка конвертера для столбца

                // The type check and the converter checks are separate blocks, so a Money property
                // gets both a column type and a converter.
                if (type == typeof(EntityId))
                {
                    entity.Property(name).HasConversion<EntityIdToStringConverter>();
                }

                if (type == typeof(Money))
                {
                    entity.Property(name).HasConversion<MoneyToDecimalConverter>();
                }

                #endregion  // Настройка конвертера для столбца.
            }
        }

        #endregion Защищенные методы

        #region Публичные методы

        /// <summary>
        /// Создает объект команды, который при выполнении напрямую обращается к Sqlite.
        /// </summary>
        /// <param name="sqlCommand">SQL-команда для выполнения.</param>
        public DbCommand CreateCommand(string sqlCommand)
        {
            // The command is not opened or disposed here; the caller must open the connection and
            // dispose the command.
            var dbCommand = GetDbConnection().CreateCommand();
            dbCommand.CommandText = sqlCommand;
            return dbCommand;
        }

        /// <summary>
        /// Выполняет команду существующего подключения к Sqlite-базе данных.
        /// </summary>
        /// <param name="sqlCommand">SQL-команда</param>
        public void ExecuteCommand(string sqlCommand)
        {
            var connection = GetDbConnection();
            // Open is called every time; on a connection that is already open, as the in-memory
            // one always is, SQLite's Open returns at once.
            connection.Open();

            using var dbCommand = connection.CreateCommand();
            dbCommand.CommandText = sqlCommand;
            dbCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Возвращает схему базы данных в виде SchemaTable.
        /// </summary>
        public DataTable GetDbSchema()
        {
            var connection = GetDbConnection();
            connection.Open();

            using var command = connection.CreateCommand();
            // Смотреть SQLite sqlite_schema at https://www.sqlite.org/schematab.html .
            // https://stackoverflow.com/questions/6442916/how-do-i-get-the-schema-information-for-an-sqlite-db-in-c-sharp
            command.CommandText = "SELECT * FROM sqlite_schema";

            // The reader stays unowned after Load; the result holds one row for each table, index,
            // view and trigger in the schema.
            var reader = command.ExecuteReader(CommandBehavior.SingleResult);

            var dataTable = new DataTable();
            dataTable.Load(reader);
            return dataTable;
        }

        /// <summary>
        /// Выбрасывает исключение <see cref="ObjectDisposedException"/>, если контекст уже освобожден (вызван метод <see cref="Dispose" />).
        /// </summary>
        public void CheckNotDisposed()
        {
            if (_disposed)
            {
                // Reuses EF's own disposed-context message so callers see the same text as from EF
                // itself.
                throw new ObjectDisposedException(GetType().Name, CoreStrings.ContextDisposed);
            }
        }

        /// <summary>
        /// Освобождает <see cref="DbContextBase"/> и соединения, ассоциированные с ним.
        /// </summary>
        public override void Dispose()
        {
            // Выставляем флаг (чтобы в методе <see cref="CheckNotDisposed" /> выбрасывалось исключение ObjectDisposedException)
            _disposed = true;

            // Only the in-memory context sets Connection; disposing it closes the last link and
            // deletes the in-memory database.
            Connection?.Dispose();

            base.Dispose();
        }

        #endregion Публичные методы

        /// <summary>
        /// Содержит константы типов, используемых в БД.
        /// </summary>
        private static class DbTypes
        {
            /// <summary>
            /// Десятичное число.
            /// </summary>
            public const string Decimal = "DECIMAL";

            /// <summary>
            /// Булевское значение.
            /// </summary>
            public const string Bool = "BIT";

            /// <summary>
            /// Дата и время.
            /// </summary>
            public const string DateTime = "TEXT";
        }
    }
}
