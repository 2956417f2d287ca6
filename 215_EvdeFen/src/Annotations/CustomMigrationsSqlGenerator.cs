using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Internal;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System.Runtime;
using System.Data;
using Microsoft.EntityFrameworkCore.Internal;

namespace Annotations
{
    /// <summary>
    /// Migration SQL generator that emits plain ALTER/CREATE/DROP statements with bracket-free
    /// delimited identifiers, rejects sequence, unique-constraint, database and index-rename steps
    /// by throwing NotSupportedException, and skips index creation and schema creation without
    /// output.
    /// </summary>
    public class CustomMigrationsSqlGenerator : MigrationsSqlGenerator
    {
        public CustomMigrationsSqlGenerator(MigrationsSqlGeneratorDependencies dependencies) : base(dependencies)
        { }

        /// <summary>
        /// Unique constraints can only be declared inline as a column-level UNIQUE during CREATE
        /// TABLE; adding one to an existing table always throws, and the message names the
        /// constraint, its columns and the table.
        /// </summary>
        protected override void Generate(Microsoft.EntityFrameworkCore.Migrations.Operations.AddUniqueConstraintOperation operation, IModel model, MigrationCommandListBuilder builder)
        {
            var builder2 = new System.Text.StringBuilder();
            builder2
                .Append("Un-Supported operation: ")
                .Append("ADD UNIQUE ")
                .Append("[")
                .Append(Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Name))
                .Append("] ")
                .Append("To Columns [")
                .Append(String.Join(", ", operation.Columns))
                .Append("] ")
                .Append("on Table [")
                .Append(Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Table, operation.Schema));
            // Throwing stops the whole migration script at this step rather than emitting partial
            // SQL.
            throw new System.NotSupportedException(builder2.ToString());
        }

        /// <summary>
        ///     Builds commands for the given <see cref="AlterDatabaseOperation" />
        ///     by making calls on the given <see cref="MigrationCommandListBuilder" />.
        /// </summary>
        /// <param name="operation"> The operation. </param>
        /// <param name="model"> The target model which may be <c>null</c> if the operations exist without a model. </param>
        /// <param name="builder"> The command builder to use to build the commands. </param>
        protected override void Generate(Microsoft.EntityFrameworkCore.Migrations.Operations.AlterDatabaseOperation operation, IModel model, MigrationCommandListBuilder builder)
        {
            // Any database-level alteration always throws; there is no statement form for it in
            // this dialect.
            var builder2 = new System.Text.StringBuilder();
            builder2
                .Append("Un-Supported operations ")
                .Append("ALTER DATABASE")
                ;
            throw new System.NotSupportedException(builder2.ToString());
        }

        /// <summary>
        ///     Builds commands for the given <see cref="AlterSequenceOperation" />
        ///     by making calls on the given <see cref="MigrationCommandListBuilder" />.
        /// </summary>
        /// <param name="operation"> The operation. </param>
        /// <param name="model"> The target model which may be <c>null</c> if the operations exist without a model. </param>
        /// <param name="builder"> The command builder to use to build the commands. </param>
        protected override void Generate(Microsoft.EntityFrameworkCore.Migrations.Operations.AlterSequenceOperation operation, IModel model, MigrationCommandListBuilder builder)
        {
            // Sequences have no statement form here, so every sequence operation below throws,
            // naming the sequence and schema in the message.
            var builder2 = new System.Text.StringBuilder();
            builder2
                .Append("Un-Supported operations ")
                .Append("ALTER SEQUENCE ")
                .Append("[" + Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Name, operation.Schema) + "]")
                ;
            throw new System.NotSupportedException(builder2.ToString());
        }

        /// <summary>
        ///     Builds commands for the given <see cref="CreateSequenceOperation" />
        ///     by making calls on the given <see cref="MigrationCommandListBuilder" />.
        /// </summary>
        /// <param name="operation"> The operation. </param>
        /// <param name="model"> The target model which may be <c>null</c> if the operations exist without a model. </param>
        /// <param name="builder"> The command builder to use to build the commands. </param>
        protected override void Generate(Microsoft.EntityFrameworkCore.Migrations.Operations.CreateSequenceOperation operation, IModel? model, MigrationCommandListBuilder builder)
        {
            var builder2 = new System.Text.StringBuilder();
            builder2
                .Append("Un-Supported operation ")
                .Append("CREATE SEQUENCE ")
                .Append("[" + operation.Name + "] ")
                .Append("on Schema ")
                .Append("[" + Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Schema) + "]");
            throw new System.NotSupportedException(builder2.ToString());
        }

        /// <summary>
        ///     Builds commands for the given <see cref="DropIndexOperation" />
        ///     by making calls on the given <see cref="MigrationCommandListBuilder" />.
        /// </summary>
        /// <param name="operation"> The operation. </param>
        /// <param name="model"> The target model which may be <c>null</c> if the operations exist without a model. </param>
        /// <param name="builder"> The command builder to use to build the commands. </param>
        protected override void Generate(Microsoft.EntityFrameworkCore.Migrations.Operations.DropIndexOperation operation, IModel model, MigrationCommandListBuilder builder, bool terminate = true)
        {
            // Dropping an index always throws, even though index creation is skipped silently
            // without an error.
            var builder2 = new System.Text.StringBuilder();
            builder2
                .Append("Un-Supported operation ")
                .Append("DROP INDEX ")
                .Append("[" + operation.Name + "] ")
                .Append("on Table ")
                .Append("[" + Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Table, operation.Schema) + "]");
            throw new System.NotSupportedException(builder2.ToString());
        }

        /// <summary>
        ///     Builds commands for the given <see cref="DropSchemaOperation" />
        ///     by making calls on the given <see cref="MigrationCommandListBuilder" />.
        /// </summary>
        /// <param name="operation"> The operation. </param>
        /// <param name="model"> The target model which may be <c>null</c> if the operations exist without a model. </param>
        /// <param name="builder"> The command builder to use to build the commands. </param>
        protected override void Generate(Microsoft.EntityFrameworkCore.Migrations.Operations.DropSchemaOperation operation, IModel? model, MigrationCommandListBuilder builder)
        {
            // Dropping a schema throws, while ensuring a schema is silently skipped; a migration
            // that drops a schema must be removed or rewritten before it can run.
            var builder2 = new System.Text.StringBuilder();
            builder2
                .Append("Un-Supported operation: ")
                .Append("DROP SCHEMA ")
                .Append("[" + Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Name) + "]");
            throw new System.NotSupportedException(builder2.ToString());

        }

        /// <summary>
        ///     Builds commands for the given <see cref="DropSequenceOperation" />
        ///     by making calls on the given <see cref="MigrationCommandListBuilder" />.
        /// </summary>
        /// <param name="operation"> The operation. </param>
        /// <param name="model"> The target model which may be <c>null</c> if the operations exist without a model. </param>
        /// <param name="builder"> The command builder to use to build the commands. </param>
        protected override void Generate(Microsoft.EntityFrameworkCore.Migrations.Operations.DropSequenceOperation operation, IModel model, MigrationCommandListBuilder builder)
        {
            var builder2 = new System.Text.StringBuilder();
            builder2
                .Append("Un-Supported operation ")
                .Append("DROP SEQUENCE ")
                .Append("[" + operation.Name + "] ")
                .Append("on Schema ")
                .Append("[" + Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Schema) + "]");
            throw new System.NotSupportedException(builder2.ToString());
        }

        /// <summary>
        ///     Builds commands for the given <see cref="DropUniqueConstraintOperation" />
        ///     by making calls on the given <see cref="MigrationCommandListBuilder" />.
        /// </summary>
        /// <param name="operation"> The operation. </param>
        /// <param name="model"> The target model which may be <c>null</c> if the operations exist without a model. </param>
        /// <param name="builder"> The command builder to use to build the commands. </param>
        protected override void Generate(Microsoft.EntityFrameworkCore.Migrations.Operations.DropUniqueConstraintOperation operation, IModel model, MigrationCommandListBuilder builder)
        {
            // Dropping a unique constraint throws; foreign and primary key constraints are dropped
            // through their own overloads further down.
            var builder2 = new System.Text.StringBuilder();
            builder2
                .Append("Un-Supported operation ")
                .Append("DROP CONSTRAINT ")
                .Append("[" + operation.Name + "] ")
                .Append("on Table ")
                .Append("[" + Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Table, operation.Schema) + "]");
            throw new System.NotSupportedException(builder2.ToString());
        }

        /// <summary>
        ///     Builds commands for the given <see cref="RenameIndexOperation" />
        ///     by making calls on the given <see cref="MigrationCommandListBuilder" />.
        /// </summary>
        /// <param name="operation"> The operation. </param>
        /// <param name="model"> The target model which may be <c>null</c> if the operations exist without a model. </param>
        /// <param name="builder"> The command builder to use to build the commands. </param>
        protected override void Generate(Microsoft.EntityFrameworkCore.Migrations.Operations.RenameIndexOperation operation, IModel model, MigrationCommandListBuilder builder)
        {
            // Renaming an index always throws.
            var builder2 = new System.Text.StringBuilder();
            builder2
                .Append("Un-Supported operation ")
                .Append("RENAME INDEX ")
                .Append("[" + operation.Name + "] ")
                .Append("To ")
                .Append("[" + operation.NewName + "] ")
                .Append("on Table ")
                .Append("[" + Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Table, operation.Schema) + "]");
            throw new System.NotSupportedException(builder2.ToString());
        }

        /// <summary>
        ///     Builds commands for the given <see cref="RenameSequenceOperation" />
        ///     by making calls on the given <see cref="MigrationCommandListBuilder" />.
        /// </summary>
        /// <param name="operation"> The operation. </param>
        /// <param name="model"> The target model which may be <c>null</c> if the operations exist without a model. </param>
        /// <param name="builder"> The command builder to use to build the commands. </param>
        protected override void Generate(Microsoft.EntityFrameworkCore.Migrations.Operations.RenameSequenceOperation operation, IModel? model, MigrationCommandListBuilder builder)
        {
            var builder2 = new System.Text.StringBuilder();
            builder2
                .Append("Un-Supported operation ")
                .Append("RENAME SEQUENCE ")
                .Append("[" + operation.Name + "] ")
                .Append("To ")
                .Append("[" + operation.NewName + "] ")
                .Append("on Schema ")
                .Append("[" + Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Schema) + "]");
            throw new System.NotSupportedException(builder2.ToString());

        }

        /// <summary>
        ///     Builds commands for the given <see cref="RestartSequenceOperation" />
        ///     by making calls on the given <see cref="MigrationCommandListBuilder" />.
        /// </summary>
        /// <param name="operation"> The operation. </param>
        /// <param name="model"> The target model which may be <c>null</c> if the operations exist without a model. </param>
        /// <param name="builder"> The command builder to use to build the commands. </param>
        protected override void Generate(Microsoft.EntityFrameworkCore.Migrations.Operations.RestartSequenceOperation operation, IModel? model, MigrationCommandListBuilder builder)
        {
            // Restarting a sequence always throws; the start value is included in the message only
            // for diagnosis.
            var builder2 = new System.Text.StringBuilder();
            builder2
                .Append("Un-Supported operation ")
                .Append("ALTER SEQUENCE ")
                .Append("[" + operation.Name + "] ")
                .Append("RESTART ")
                .Append("on Schema ")
                .Append("[" + Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Schema) + "] ")
                .Append("With StartValue ")
                .Append("[" + operation.StartValue.ToString() + "]");
            throw new System.NotSupportedException(builder2.ToString());
        }

        /// <summary>
        ///     Builds commands for the given <see cref="CreateIndexOperation" />
        ///     by making calls on the given <see cref="MigrationCommandListBuilder" />.
        /// </summary>
        /// <param name="operation"> The operation. </param>
        /// <param name="model"> The target model which may be <c>null</c> if the operations exist without a model. </param>
        /// <param name="builder"> The command builder to use to build the commands. </param>
        protected override void Generate(Microsoft.EntityFrameworkCore.Migrations.Operations.CreateIndexOperation operation, IModel model, MigrationCommandListBuilder builder, bool terminate = true)
        {
            // Don't support indexes yet, so just silently not create them.
        }

        /// <summary>
        ///     Builds commands for the given <see cref="MigrationOperation" />
        ///     by making calls on the given <see cref="MigrationCommandListBuilder" />.
        /// </summary>
        /// <param name="operation"> The operation. </param>
        /// <param name="model"> The target model which may be <c>null</c> if the operations exist without a model. </param>
        /// <param name="builder"> The command builder to use to build the commands. </param>
        protected override void Generate(MigrationOperation operation, IModel? model, MigrationCommandListBuilder builder)
        {
            // Only CreateTableOperation is intercepted here; every other operation type goes
            // straight to the base dispatcher, which routes it to the typed overloads in this
            // class.
            if (operation is CreateTableOperation)
            {
                // The table is created first so that the foreign key statements emitted below have
                // a table to alter; reversing the order would produce ALTER TABLE against a table
                // that does not exist yet.
                base.Generate(operation, model, builder);

                // Build a "big" nasty alter statement that will add the FOREIGN KEY CONSTRAINTS
                // to the existing CREATED TABLE.
                CreateTableOperation op = (CreateTableOperation)operation;
                // A table with no foreign keys produces only the CREATE TABLE statement; the null
                // check also covers an operation built without a ForeignKeys list.
                if (op.ForeignKeys != null && op.ForeignKeys.Count > 0)
                {
                    // Loop through all the Foreign Keys and 
                    // craft a statement for each Key.
                    for (int i = 0; i < op.ForeignKeys.Count; i++)
                    {
                        // Schema and Table are overwritten on the operation's own foreign key
                        // objects, so after this call they always point at the table just created,
                        // whatever they held before.
                        op.ForeignKeys[i].Schema = op.Schema;
                        op.ForeignKeys[i].Table = op.Name;
                        // Each foreign key becomes its own terminated ALTER TABLE statement
                        // through the AddForeignKeyOperation overload, because the CREATE TABLE
                        // overload writes no foreign key clauses itself.
                        Generate(op.ForeignKeys[i], model, builder);
                    }
                }
            }
            else
            {
                base.Generate(operation, model, builder);
            }
        }

        /// <summary>
        /// Produces no output, so any schema name in later operations is still passed to
        /// DelimitIdentifier but no schema is ever created first.
        /// </summary>
        protected override void Generate(Microsoft.EntityFrameworkCore.Migrations.Operations.EnsureSchemaOperation operation, IModel? model, MigrationCommandListBuilder builder)
        {
            // We do not support schemas on this instance of the dialect, so fail silently and 
            // continue on to the next requested operation.
        }

        /// <summary>
        ///     Builds commands for the given <see cref="AddColumnOperation" />
        ///     by making calls on the given <see cref="MigrationCommandListBuilder" />.
        /// </summary>
        /// <param name="operation"> The operation. </param>
        /// <param name="model"> The target model which may be <c>null</c> if the operations exist without a model. </param>
        /// <param name="builder"> The command builder to use to build the commands. </param>
        protected override void Generate(Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation operation, IModel? model, MigrationCommandListBuilder builder, bool terminate = true)
        {
            // Computed columns are handed to the base generator, which writes the computed
            // expression; none of the type, size, nullability or default handling below applies to
            // them.
            if (operation.ComputedColumnSql != null)
            {
                base.Generate(operation, model, builder, terminate);
                return;
            }

            builder
                .Append("ALTER TABLE ")
                .Append(Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Table, operation.Schema))
                .Append(" ADD COLUMN ");

            // An explicit column type wins; otherwise the type comes from the model mapping for
            // this schema, table and column.
            var type = operation.ColumnType ?? GetColumnType(operation.Schema, operation.Table, operation.Name, operation, model);
            builder
                .Append(Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Name))
                .Append(" ")
                .Append(type);
            // When the type already carries parentheses, for example "VARCHAR(50)", no size is
            // appended, which would otherwise give "VARCHAR(50) (50)".
            if (!containsMax(type))
            {
                // Only a positive size is written: with MaxLength 100 and type "VARCHAR" the
                // column reads "VARCHAR (100)"; a null or non-positive size leaves the bare type.
                int? size = calculateMaxLength(operation, model, operation.Schema, operation.Table, operation.Name);
                if (size.HasValue && size.Value > 0)
                {
                    builder
                        .Append(" (")
                        .Append(size.ToString())
                        .Append(")")
                        ;
                }
            }

            // Always true at this point because computed columns returned earlier.
            if (operation.ComputedColumnSql == null)
            {
                if (!operation.IsNullable)
                {
                    builder.Append(" NOT NULL");
                }
                // Default is written after NOT NULL so the clause order is type, size,
                // nullability, default.
                DefaultValue(operation.DefaultValue, operation.DefaultValueSql, type, builder);
            }
            // When terminate is false the caller is building a larger statement and must end it
            // itself.
            if (terminate)
            {
                builder.AppendLine(Dependencies.SqlGenerationHelper.StatementTerminator);
                // Each terminated statement becomes a separate command that runs inside the
                // migration transaction.
                EndStatement(builder, suppressTransaction: false);
            }
        }

        /// <summary>
        ///     Builds commands for the given <see cref="AddForeignKeyOperation" />
        ///     by making calls on the given <see cref="MigrationCommandListBuilder" />.
        /// </summary>
        /// <param name="operation"> The operation. </param>
        /// <param name="model"> The target model which may be <c>null</c> if the operations exist without a model. </param>
        /// <param name="builder"> The command builder to use to build the commands. </param>
        protected override void Generate(
           AddForeignKeyOperation operation,
           IModel model,
           MigrationCommandListBuilder builder,
           bool terminate = true)
        {
            builder
                .Append("ALTER TABLE ")
                .Append(Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Table, operation.Schema))
                .Append(" ADD")
                ;
            // An unnamed foreign key is written without a CONSTRAINT clause and is left for the
            // provider to name.
            if (!string.IsNullOrEmpty(operation.Name))
            {
                builder
                    .Append(" CONSTRAINT ")
                    .Append(Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Name))
                    ;
            }
            builder
                .Append(" FOREIGN KEY (")
                .Append(ColumnList(operation.Columns))
                .Append(") REFERENCES ")
                .Append(Dependencies.SqlGenerationHelper.DelimitIdentifier(
                    operation.PrincipalTable, operation.PrincipalSchema));

            // With no principal columns the REFERENCES clause names only the table, leaving the
            // provider to resolve the referenced key.
            if (operation.PrincipalColumns != null)
            {
                builder
                    .Append(" (")
                    .Append(ColumnList(operation.PrincipalColumns))
                    .Append(")");
            }

            if (terminate)
            {
                builder.AppendLine(Dependencies.SqlGenerationHelper.StatementTerminator);
                EndStatement(builder, suppressTransaction: false);
            }
        }

        /// <summary>
        ///     Builds commands for the given <see cref="AddPrimaryKeyOperation" />
        ///     by making calls on the given <see cref="MigrationCommandListBuilder" />.
        /// </summary>
        /// <param name="operation"> The operation. </param>
        /// <param name="model"> The target model which may be <c>null</c> if the operations exist without a model. </param>
        /// <param name="builder"> The command builder to use to build the commands. </param>
        protected override void Generate(Microsoft.EntityFrameworkCore.Migrations.Operations.AddPrimaryKeyOperation operation, IModel? model, MigrationCommandListBuilder builder, bool terminate = true)
        {
            builder
                .Append("ALTER TABLE ")
                .Append(Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Table, operation.Schema))
                .Append(" ADD");

            // As with foreign keys, the CONSTRAINT name is optional.
            if (!string.IsNullOrEmpty(operation.Name))
            {
                builder
                    .Append(" CONSTRAINT ")
                    .Append(Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Name));
            }

            builder
                .Append(" PRIMARY KEY ")
                .Append("(")
                .Append(ColumnList(operation.Columns))
                .Append(")");
            if (terminate)
            {
                builder.AppendLine(Dependencies.SqlGenerationHelper.StatementTerminator);
                EndStatement(builder, suppressTransaction: false);
            }
        }

        /// <summary>
        ///     Builds commands for the given <see cref="DropForeignKeyOperation" />
        ///     by making calls on the given <see cref="MigrationCommandListBuilder" />.
        /// </summary>
        /// <param name="operation"> The operation. </param>
        /// <param name="model"> The target model which may be <c>null</c> if the operations exist without a model. </param>
        /// <param name="builder"> The command builder to use to build the commands. </param>
        protected override void Generate(
            Microsoft.EntityFrameworkCore.Migrations.Operations.DropForeignKeyOperation operation,
            IModel? model,
            MigrationCommandListBuilder builder,
            bool terminate = true)
        {
            // Foreign keys and primary keys are both dropped with the same DROP CONSTRAINT form,
            // so the operation's Name must match the name the constraint was created with.
            builder
                .Append("ALTER TABLE ")
                .Append(Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Table, operation.Schema))
                .Append(" DROP CONSTRAINT ")
                .Append(Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Name))
                ;
            if (terminate)
            {
                builder.AppendLine(Dependencies.SqlGenerationHelper.StatementTerminator);
                EndStatement(builder, suppressTransaction: false);
            }
        }

        /// <summary>
        ///     Builds commands for the given <see cref="DropPrimaryKeyOperation" />
        ///     by making calls on the given <see cref="MigrationCommandListBuilder" />.
        /// </summary>
        /// <param name="operation"> The operation. </param>
        /// <param name="model"> The target model which may be <c>null</c> if the operations exist without a model. </param>
        /// <param name="builder"> The command builder to use to build the commands. </param>
        protected override void Generate(
            Microsoft.EntityFrameworkCore.Migrations.Operations.DropPrimaryKeyOperation operation,
            IModel? model,
            MigrationCommandListBuilder builder,
            bool terminate = true)
        {
            builder
                .Append("ALTER TABLE ")
                .Append(Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Table, operation.Schema))
                .Append(" DROP CONSTRAINT ")
                .Append(Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Name))
                ;
            if (terminate)
            {
                builder.AppendLine(Dependencies.SqlGenerationHelper.StatementTerminator);
                EndStatement(builder, suppressTransaction: false);
            }
        }

        /// <summary>
        ///     Builds commands for the given <see cref="AlterColumnOperation" />
        ///     by making calls on the given <see cref="MigrationCommandListBuilder" />.
        /// </summary>
        /// <param name="operation"> The operation. </param>
        /// <param name="model"> The target model which may be <c>null</c> if the operations exist without a model. </param>
        /// <param name="builder"> The command builder to use to build the commands. </param>
        protected override void Generate(Microsoft.EntityFrameworkCore.Migrations.Operations.AlterColumnOperation operation, IModel? model, MigrationCommandListBuilder builder)
        {
            // For a computed column the method returns before anything is written, so no
            // statement is produced.
            if (operation.ComputedColumnSql != null)
            {
                return;
            }
            // The ALTER COLUMN prefix is written after the computed-column check.
            builder
                .Append("ALTER TABLE ")
                .Append(Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Table, operation.Schema))
                .Append(" ALTER COLUMN ");

            var type = operation.ColumnType ?? GetColumnType(operation.Schema, operation.Table, operation.Name, operation, model);
            builder
                .Append(Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Name))
                .Append(" ")
                .Append(type)
                ;
            // Same size rule as AddColumn, except the size is appended with no space, as in
            // "VARCHAR(100)".
            if (!containsMax(type))
            {
                int? size = calculateMaxLength(operation, model, operation.Schema, operation.Table, operation.Name);
                if (size.HasValue && size.Value > 0)
                {
                    builder
                        .Append("(")
                        .Append(size.ToString())
                        .Append(")")
                        ;
                }
            }

            if (!operation.IsNullable)
            {
                builder.Append(" NOT NULL");
            }
            DefaultValue(operation.DefaultValue, operation.DefaultValueSql, type, builder);
            // EndCommand is called directly instead of EndStatement, so this statement is not tied
            // to the migration's transaction setting.
            builder
                .AppendLine(Dependencies.SqlGenerationHelper.StatementTerminator)
                .EndCommand();
        }

        /// <summary>
        ///     Builds commands for the given <see cref="AlterTableOperation" />
        ///     by making calls on the given <see cref="MigrationCommandListBuilder" />.
        /// </summary>
        /// <param name="operation"> The operation. </param>
        /// <param name="model"> The target model which may be <c>null</c> if the operations exist without a model. </param>
        /// <param name="builder"> The command builder to use to build the commands. </param>
        protected override void Generate(Microsoft.EntityFrameworkCore.Migrations.Operations.AlterTableOperation operation, IModel model, MigrationCommandListBuilder builder)
        {
        }

        /// <summary>
        ///     Builds commands for the given <see cref="CreateTableOperation" />
        ///     by making calls on the given <see cref="MigrationCommandListBuilder" />.
        /// </summary>
        /// <param name="operation"> The operation. </param>
        /// <param name="model"> The target model which may be <c>null</c> if the operations exist without a model. </param>
        /// <param name="builder"> The command builder to use to build the commands. </param>

        protected override void Generate(Microsoft.EntityFrameworkCore.Migrations.Operations.CreateTableOperation operation, IModel? model, MigrationCommandListBuilder builder, bool terminate = true)
        {
            // Only columns are written inside CREATE TABLE; foreign keys are added afterwards by
            // the MigrationOperation dispatcher, and unique and primary keys are written inline
            // per column, or as table-level clauses when they span several columns.
            builder
                .Append("CREATE TABLE ")
                .Append(Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Name, operation.Schema))
                .Append(" (")
                .AppendLine();
            // Indenting keeps each column definition on its own indented line inside the
            // parentheses.
            using (builder.Indent())
            {
                CreateTableColumns(operation, model, builder);
            }
            builder.Append(")");
            if (terminate)
            {
                builder.AppendLine(Dependencies.SqlGenerationHelper.StatementTerminator);
                EndStatement(builder, suppressTransaction: false);
            }
        }

        /// <summary>
        ///     Builds commands for the given <see cref="DropColumnOperation" />
        ///     by making calls on the given <see cref="MigrationCommandListBuilder" />.
        /// </summary>
        /// <param name="operation"> The operation. </param>
        /// <param name="model"> The target model which may be <c>null</c> if the operations exist without a model. </param>
        /// <param name="builder"> The command builder to use to build the commands. </param>
        protected override void Generate(Microsoft.EntityFrameworkCore.Migrations.Operations.DropColumnOperation operation, IModel? model, MigrationCommandListBuilder builder, bool terminate = true)
        {
            builder
                .Append("ALTER TABLE ")
                .Append(Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Table, operation.Schema))
                .Append(" DROP COLUMN ")
                .Append(Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Name));
            if (terminate)
            {
                builder.AppendLine(Dependencies.SqlGenerationHelper.StatementTerminator);
                EndStatement(builder, suppressTransaction: false);
            }

        }

        /// <summary>
        ///     Builds commands for the given <see cref="DropTableOperation" />
        ///     by making calls on the given <see cref="MigrationCommandListBuilder" />.
        /// </summary>
        /// <param name="operation"> The operation. </param>
        /// <param name="model"> The target model which may be <c>null</c> if the operations exist without a model. </param>
        /// <param name="builder"> The command builder to use to build the commands. </param>
        protected override void Generate(Microsoft.EntityFrameworkCore.Migrations.Operations.DropTableOperation operation, IModel? model, MigrationCommandListBuilder builder, bool terminate = true)
        {
            builder
                .Append("DROP TABLE ")
                .Append(Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Name, operation.Schema))
                ;
            if (terminate)
            {
                // Unlike the other statements, the terminator here is written with Append rather
                // than AppendLine, so no line break follows DROP TABLE.
                builder.Append(Dependencies.SqlGenerationHelper.StatementTerminator);
                EndStatement(builder, suppressTransaction: false);
            }
        }

        /// <summary>
        ///     Builds commands for the given <see cref="RenameColumnOperation" />
        ///     by making calls on the given <see cref="MigrationCommandListBuilder" />.
        /// </summary>
        /// <param name="operation"> The operation. </param>
        /// <param name="model"> The target model which may be <c>null</c> if the operations exist without a model. </param>
        /// <param name="builder"> The command builder to use to build the commands. </param>
        protected override void Generate(Microsoft.EntityFrameworkCore.Migrations.Operations.RenameColumnOperation operation, IModel? model, MigrationCommandListBuilder builder)
        {
            // Renaming a column writes "ALTER TABLE t RENAME COLUMN old TO new".
            builder
                .Append("ALTER TABLE ")
                .Append(Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Table, operation.Schema))
                .Append(" RENAME COLUMN ")
                .Append(Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Name))
                .Append(" TO ")
                .Append(Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.NewName))
                .AppendLine(Dependencies.SqlGenerationHelper.StatementTerminator)
                .EndCommand();
        }

        /// <summary>
        ///     Builds commands for the given <see cref="RenameTableOperation" />
        ///     by making calls on the given <see cref="MigrationCommandListBuilder" />.
        /// </summary>
        /// <param name="operation"> The operation. </param>
        /// <param name="model"> The target model which may be <c>null</c> if the operations exist without a model. </param>
        /// <param name="builder"> The command builder to use to build the commands. </param>
        protected override void Generate(Microsoft.EntityFrameworkCore.Migrations.Operations.RenameTableOperation operation, IModel? model, MigrationCommandListBuilder builder)
        {
            // The new schema is passed on, so a rename can also move the table when NewSchema
            // differs from Schema.
            builder
                .Append("ALTER TABLE ")
                .Append(Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.Name, operation.Schema))
                .Append(" RENAME TO ")
                .Append(Dependencies.SqlGenerationHelper.DelimitIdentifier(operation.NewName, operation.NewSchema))
                .AppendLine(Dependencies.SqlGenerationHelper.StatementTerminator)
                .EndCommand();
        }

        /// <summary>
        ///     Builds commands for the given <see cref="SqlOperation" />
        ///     by making calls on the given <see cref="MigrationCommandListBuilder" />.
        /// </summary>
        /// <param name="operation"> The operation. </param>
        /// <param name="model"> The target model which may be <c>null</c> if the operations exist without a model. </param>
        /// <param name="builder"> The command builder to use to build the commands. </param>
        protected override void Generate(Microsoft.EntityFrameworkCore.Migrations.Operations.SqlOperation operation, IModel? model, MigrationCommandListBuilder builder)
        {
            // Raw SQL is passed through unchanged, and the operation's own SuppressTransaction
            // flag decides whether it runs outside the migration transaction.
            builder.AppendLine(operation.Sql);
            EndStatement(builder, operation.SuppressTransaction);
        }

        /// <summary>
        ///     Builds commands for the column specification part of a CREATE TABLE statement for the given <see cref="CreateTableOperation" />
        ///     by making calls on the given <see cref="MigrationCommandListBuilder" />.
        /// </summary>
        /// <param name="operation"> The operation. </param>
        /// <param name="model"> The target model which may be <c>null</c> if the operations exist without a model. </param>
        /// <param name="builder"> The command builder to use to build the commands. </param>
        private void CreateTableColumns(
            Microsoft.EntityFrameworkCore.Migrations.Operations.CreateTableOperation operation,
            IModel? model,
            MigrationCommandListBuilder builder)
        {
            // Columns are written in the order given; the separating comma is added only between
            // columns, so the last column has none.
            for (var i = 0; i < operation.Columns.Count; i++)
            {
                var column = operation.Columns[i];
                // Computed columns use the base column definition, so they get no UNIQUE, PRIMARY
                // KEY or default handling from this method.
                if (column.ComputedColumnSql != null)
                {
                    base.ColumnDefinition(column, model, builder);
                    if (i + 1 < operation.Columns.Count)
                    {
                        builder.Append(", ");
                    }
                    builder.AppendLine();
                    continue;
                }

                // Emit 'test_name TEXT(max),'
                // NOTE: Make sure to fetch the max size if one was supplied.
                var columnType = column.ColumnType ?? GetColumnType(operation.Schema, operation.Name, column.Name, column, model);
                builder
                    .Append(Dependencies.SqlGenerationHelper.DelimitIdentifier(column.Name))
                    .Append(" ")
                    .Append(columnType);


                // Same size rule as ALTER COLUMN; a column typed "TEXT(max)" keeps its own
                // parentheses and gets no extra size.
                if (!containsMax(columnType))
                {
                    int? size = calculateMaxLength(column, model, operation.Schema, operation.Name, column.Name);
                    if (size.HasValue && size.Value > 0)
                    {
                        builder
                            .Append("(")
                            .Append(size.ToString())
                            .Append(")")
                            ;
                    }
                }



                if (!column.IsNullable)
                {
                    builder.Append(" NOT NULL");
                }
                // A column named in a single-column unique constraint gets a column-level UNIQUE;
                // constraints over several columns are written as table-level clauses after the columns.
                if (operation.UniqueConstraints != null && UniqueConstraint(column, operation.UniqueConstraints))
                {
                    builder.Append(" UNIQUE");
                }
                // A single-column primary key is marked PRIMARY KEY inline; a composite key is
                // written as one table-level PRIMARY KEY clause after the columns.
                if (operation.PrimaryKey != null && PrimaryKey(column, operation.PrimaryKey))
                {
                    if (operation.PrimaryKey.Columns.Length == 1)
                    {
                        builder.Append(" PRIMARY KEY");
                    }

                    // AUTO_INCREMENT is added only when the column's "Autoincrement" annotation is
                    // exactly true; a missing or non-bool annotation leaves it off.
                    if ((column["Autoincrement"] as bool?) == true)
                    {
                        builder.Append(" AUTO_INCREMENT");
                    }
                }
                else
                {
                    // Key columns never get a default value; only non-key columns reach this call.
                    DefaultValue(column.DefaultValue, column.DefaultValueSql, columnType, builder);
                }
                if (i + 1 < operation.Columns.Count)
                {
                    builder.Append(", ");
                }
                builder.AppendLine();
            }
            if (operation.PrimaryKey != null && operation.PrimaryKey.Columns.Length > 1)
            {
                builder.Append(", PRIMARY KEY (").Append(ColumnList(operation.PrimaryKey.Columns)).AppendLine(")");
            }
            if (operation.UniqueConstraints != null)
            {
                foreach (var constraint in operation.UniqueConstraints)
                {
                    if (constraint.Columns.Length > 1)
                    {
                        builder.Append(", UNIQUE (").Append(ColumnList(constraint.Columns)).AppendLine(")");
                    }
                }
            }

        }

        /// <summary>
        /// Returns true whenever the type has both "(" and ")", whatever is inside them, so
        /// "DECIMAL(18,2)" also counts and gets no size appended.
        /// </summary>
        private bool containsMax(string type)
        {
            if (type.Contains("(") && type.Contains(")"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Column names are compared with string.Equals, so the match is case-sensitive.
        /// </summary>
        private bool PrimaryKey(Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation column, Microsoft.EntityFrameworkCore.Migrations.Operations.AddPrimaryKeyOperation operation)
        {
            var found = false;
            for (var i = 0; i < operation.Columns.Length; i++)
            {
                if (column.Name.Equals(operation.Columns[i]))
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// Returns true if the column appears in any single-column unique constraint; the inner break
        /// leaves only the current constraint, and the outer loop keeps scanning the rest.
        /// </summary>
        private bool UniqueConstraint(Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation column, List<Microsoft.EntityFrameworkCore.Migrations.Operations.AddUniqueConstraintOperation> ops)
        {
            var found = false;
            for (var i = 0; i < ops.Count; i++)
            {
                for (var j = 0; j < ops[i].Columns.Length; j++)
                {
                    if (ops[i].Columns.Length == 1 && column.Name.Equals(ops[i].Columns[j]))
                    {
                        found = true;
                        break;
                    }
                }

            }
            return found;
        }

        /// <summary>
        /// Size precedence: a positive MaxLength on the operation, then a positive max length from
        /// the model property, then 2000 for the listed string and binary types; otherwise the
        /// result is null or -1, and callers write no size for either.
        /// </summary>
        private int? calculateMaxLength(Microsoft.EntityFrameworkCore.Migrations.Operations.ColumnOperation operation, IModel? model, string schema, string tableName, string columnName)
        {
            // -1 stands for "no size given", so that the checks below can treat a missing
            // MaxLength and a non-positive one the same way.
            int? size = operation.MaxLength ?? -1;
            if (size > 0)
            {
                return size;
            }
            var property = FindProperty(model, schema, tableName, columnName);
            if (property != null)
            {
                // A property with no max length sets size to null, which fails the check below and
                // falls through to the type defaults.
                size = property.GetMaxLength();
            }
            if (size > 0)
            {
                return size;
            }

            // Matching is exact and case-sensitive on the declared column type, so "varchar" or
            // "VARCHAR(10)" do not receive the 2000 default.
            switch (operation.ColumnType)
            {
                case "VARCHAR":
                case "VARBINARY":
                case "CHAR":
                case "NCHAR":
                case "NVARCHAR":
                case "STRING":
                case "BINARY":
                    // For example, a plain "NVARCHAR" column with no length anywhere is emitted as
                    // "NVARCHAR(2000)" in CREATE TABLE.
                    size = 2000;
                    break;
                // These types, like any unlisted type, keep the size found above, so no length is
                // written for them.
                case "TIMESTAMP":
                case "DATATIME":
                case "DECIMAL":
                case "NUMERIC":
                default:
                    break;
            }
            return size;
        }
    }
}
