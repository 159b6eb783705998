/*
 * Sets up the main SQLite database context. The constructor chooses between a shared in-memory
 * database, kept alive by a connection it opens and holds, and a file in the application's
 * database folder. It stores either that connection or the file path, and OnConfiguring reads
 * whichever one is set to point EF Core's SQLite provider at it, so every later query uses the
 * storage chosen there. OnModelCreating maps each entity to its table through the base
 * ConfigureEntity helper, then adds keys, unique indexes, enum conversions and client-side cascade
 * rules.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Microsoft.Data.Sqlite;

using PRILEVIA.Define.Domain.Types;
using PRILEVIA.Define.Services;
using PRILEVIA.NetExtension.Extensions;
using PRILEVIA.NetExtension.Helpers;
using PRILEVIA.Services.DataManagement.Objects;
using PRILEVIA.Define.Domain.Entities.Database;
using PRILEVIA.Services.DataManagement.Converters;

namespace PRILEVIA.Services.DataManagement.DbContext
{
    /// <summary>
    /// Two separate states: with the in-memory choice _imagePath stays null, and with the file
    /// choice Connection stays null. Each later step branches on which of the two is set.
    /// </summary>
    internal abstract class BaseMainDbContext : DbContextBase
    {
        /// <summary>
        /// Путь к базе данных.
        /// </summary>
        private readonly string _imagePath;
        #region DbSets
        /// <summary>
        /// Each set here has a matching configuration block in OnModelCreating, so a new table
        /// needs both.
        /// </summary>
        public virtual DbSet<Property> Properties { get; set; }
        public virtual DbSet<SupplierProductEntity> SupplierProducts { get; set; }
        public virtual DbSet<SupplierProductSnapshotEntity> SupplierProductSnapshots { get; set; }
        public virtual DbSet<ProductEntity> Products { get; set; }
        public virtual DbSet<SnapshotEntity> Snapshots { get; set; }
        public virtual DbSet<SnapshotPriceEntity> SnapshotPrices { get; set; }
        public virtual DbSet<WebPriceEntity> WebPrices { get; set; }
        public virtual DbSet<WebPriceSnapshotEntity> WebPriceSnapshots { get; set; }
        public virtual DbSet<ProductPriceEntity> ProductPrices { get; set; }
        public virtual DbSet<ProductPriceSnapshotEntity> ProductPriceSnapshots { get; set; }
        public virtual DbSet<ReviewEntity> Reviews { get; set; }
        public virtual DbSet<RateEntity> Rates { get; set; }
        public virtual DbSet<OrderedProductEntity> OrderedProducts { get; set; }
        public virtual DbSet<MinRetailPriceViolationEntity> MinRetailPriceViolations { get; set; }
        #endregion DbSets
        /// <param name="applicationContext">Контекст приложения.</param>
        /// <param name="createInMemory">True - создать БД в памяти, false - создать БД на диске.</param>
        protected BaseMainDbContext(IApplicationContext applicationContext, bool createInMemory)
        {
            // The in-memory name comes from DatabaseFolder with backslashes turned into
            // underscores, e.g. folder a\b gives MainDb_a_b. With Cache=Shared, connections in the
            // same process that use that name see the same database.
            if (createInMemory)
            {
                // In-memory database.
                string connectionString = "MainDb_" + applicationContext.DatabaseFolder.Replace('\\', '_');
                string fullConnectionString = $"Data Source={connectionString};Mode=Memory;Cache=Shared";
                var keepAliveConnection = new SqliteConnection(fullConnectionString);
                // A shared in-memory SQLite database lives only while at least one connection to
                // it is open. DbContextBase.Dispose disposes Connection, so disposing this context
                // closes it and ends that hold.
                keepAliveConnection.Open(); // Not to close connection until this process alive.
                // Assign to Connection property and SQLite will get it from there.
                Connection = keepAliveConnection;
                // Connection must be set before Database is first touched. That first use runs
                // OnConfiguring, which takes UseSqlite(Connection) only when Connection is
                // non-null and otherwise falls back to the file path, which is null in this
                // branch.
                Database.EnsureCreated();
            }
            else
            {
                // On-disk database.
                _imagePath = Path.Combine(applicationContext.DatabaseFolder, "Ozon Client.db");
                // SQLite creates the file on its first connection but not the missing folders, so
                // the directory has to exist beforehand.
                FileHelper.EnsureFileDirectoryExists(_imagePath);
                // Create database schema if the file does not exist yet.
                if (!File.Exists(_imagePath))
                {
                    // The schema is created only when the file is absent. An existing file is
                    // opened with whatever tables it already holds.
                    Database.EnsureCreated();
                }
            }
        }
        /// <inheritdoc/>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // If options were already supplied, they are kept as they are and neither branch below
            // applies.
            if (!optionsBuilder.IsConfigured)
            {
                // Memory or Disk.
                if (Connection != null)
                {
                    // Reuses the held open connection, so EF works on the same in-memory database
                    // the constructor created.
                    optionsBuilder.UseSqlite(Connection);
                }
                else
                {
                    // Here the provider opens its own connections from the file path.
                    optionsBuilder.UseSqlite($"DataSource={_imagePath}");
                }
            }
        }

        /// <inheritdoc/>
        [Localizable(false)]
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Each block calls ConfigureEntity first, which sets the table name plus the column
            // types and converters for every property not marked NotMapped. Keys, indexes and
            // relations are then added on top of that.
            modelBuilder.Entity<Property>(entity =>
            {
                ConfigureEntity(entity, "Property");
                // The key is the Name property; the label PropertyId inside the anonymous type
                // does not rename the key or the column.
                entity.HasKey(x => new { PropertyId = x.Name });
            });

            modelBuilder.Entity<SupplierProductEntity>(entity =>
            {
                ConfigureEntity(entity, "SupplierProduct");
                // Unique Index IX_Supplier_Offer.
                entity
                    .HasIndex(e => new { e.Supplier, e.OfferId }, "IX_Supplier_Offer")
                    .IsUnique();
                entity.HasKey(x => x.Id);
                // Supplier is stored as the enum member's name, so renaming a member leaves
                // existing rows with text that no longer matches.
                entity
                    .Property(e => e.Supplier)
                    .HasConversion<EnumToStringConverter<Supplier>>();
            });

            // ClientCascade makes EF delete the snapshots it is tracking when their
            // SupplierProduct is deleted. The cascade is done by EF, not declared in the database.
            modelBuilder.Entity<SupplierProductSnapshotEntity>(entity =>
            {
                ConfigureEntity(entity, "SupplierProductSnapshot");
                // Foreign Key SupplierProduct - SupplierProductSnapshot.
                entity
                    .HasOne(d => d.SupplierProduct)
                    .WithMany(p => p.Snapshots)
                    .HasForeignKey(d => d.SupplierProductId)
                    .OnDelete(DeleteBehavior.ClientCascade);
            });

            modelBuilder.Entity<ProductEntity>(entity =>
            {
                ConfigureEntity(entity, "Product");
                // Unique Index IX_Shop_Offer.
                entity
                    .HasIndex(e => new { e.ShopId, e.OfferId }, "IX_Shop_Offer")
                    .IsUnique();
                // Tags is stored as its int value, so changing the numbers of existing enum
                // members changes how stored rows read back.
                entity
                    .Property(e => e.Tags)
                    .HasConversion<EnumToNumberConverter<ProductTags, int>>();
                entity.HasKey(x => x.Id);
            });

            modelBuilder.Entity<SnapshotEntity>(entity =>
            {
                ConfigureEntity(entity, "Snapshot");
                entity.HasKey(x => x.Id);
            });

            // Each offer can appear at most once per snapshot, and snapshot prices follow their
            // snapshot on delete, as with supplier snapshots.
            modelBuilder.Entity<SnapshotPriceEntity>(entity =>
            {
                ConfigureEntity(entity, "SnapshotPrice");
                // Unique Index IX_Snapshot_Offer.
                entity
                    .HasIndex(e => new { e.SnapshotId, e.OfferId }, "IX_Snapshot_Offer")
                    .IsUnique();
                // Foreign Key SnapshotEntity - SnapshotPrice.
                entity.HasOne(d => d.Snapshot)
                    .WithMany(p => p.SnapshotPrices)
                    .HasForeignKey(d => d.SnapshotId)
                    .OnDelete(DeleteBehavior.ClientCascade);
            });

            // No HasKey is called here or for ProductPrice, Rate and OrderedProduct, so EF's key
            // convention must find the key on each of those entity types.
            modelBuilder.Entity<WebPriceEntity>(entity =>
            {
                ConfigureEntity(entity, "WebPrice");
                // Unique Index IX_WebPrice_Shop_Sku.
                entity
                    .HasIndex(e => new { e.ShopId, e.Sku }, "IX_WebPrice_Shop_Sku")
                    .IsUnique();
            });

            modelBuilder.Entity<WebPriceSnapshotEntity>(entity =>
            {
                ConfigureEntity(entity, "WebPriceSnapshot");
                entity.HasKey(x => x.Id);
            });

            modelBuilder.Entity<ProductPriceEntity>(entity =>
            {
                ConfigureEntity(entity, "ProductPrice");
                // Unique Index IX_ProductPrice_Shop_Sku.
                entity
                    .HasIndex(e => new { e.ShopId, e.Sku }, "IX_ProductPrice_Shop_Sku")
                    .IsUnique();
            });

            modelBuilder.Entity<ProductPriceSnapshotEntity>(entity =>
            {
                ConfigureEntity(entity, "ProductPriceSnapshot");
                entity.HasKey(x => x.Id);
            });

            modelBuilder.Entity<ReviewEntity>(entity =>
            {
                ConfigureEntity(entity, "Review");
                entity.HasKey(x => x.Id);
            });

            modelBuilder.Entity<RateEntity>(entity =>
            {
                ConfigureEntity(entity, "Rate");
                // Unique Index IX_Rate_Shop_Sku.
                entity
                    .HasIndex(e => new { e.ShopId, e.Sku }, "IX_Rate_Shop_Sku")
                    .IsUnique();
            });

            modelBuilder.Entity<OrderedProductEntity>(entity =>
            {
                ConfigureEntity(entity, "OrderedProduct");
                // Unique Index IX_OrderedProduct_Shop_Sku_Order.
                entity
                    .HasIndex(e => new { e.ShopId, e.Sku, e.OrderId }, "IX_OrderedProduct_Shop_Sku_Order")
                    .IsUnique();
            });

            // DateTime is stored as TEXT by ConfigureEntity, so this unique index compares the
            // stored text form together with shop and Sku.
            modelBuilder.Entity<MinRetailPriceViolationEntity>(entity =>
            {
                ConfigureEntity(entity, "MinRetailPriceViolation");
                entity.HasKey(x => x.Id);
                // Unique Index IX_MinRetailPriceViolation_Shop_Sku_DateTime.
                entity
                    .HasIndex(e => new { e.ShopId, e.Sku, e.DateTime }, "IX_MinRetailPriceViolation_Shop_Sku_DateTime")
                    .IsUnique();
            });
        }
    }
}
