/*
 * Builds the SQLite schema for drivers, trucks, tasks and the logs that tie them together, and
 * removes it again. Up creates the three standalone tables first, because Logs declares a foreign
 * key to each of them, and then indexes the three key columns of Logs. Every foreign key cascades,
 * so removing a driver, truck or task also removes the log rows that point at it. Down drops Logs
 * before the tables it references.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace InfractionTracker.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dates are stored as TEXT, since SQLite has no date type, and booleans are stored as
            // INTEGER 0 or 1. The nullable dates may be left unknown. Only FirstName and LastName
            // carry the 250-character limit, and SQLite does not enforce that limit itself.
            // MiddleName has no limit but is still required, so a driver without one needs an
            // empty string rather than null.
            migrationBuilder.CreateTable(
                name: "Drivers",
                columns: table => new
                {
                    DriverId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    MiddleName = table.Column<string>(type: "TEXT", nullable: false),
                    LastName = table.Column<string>(type: "TEXT", maxLength: 250, nullable: false),
                    FirstName = table.Column<string>(type: "TEXT", maxLength: 250, nullable: false),
                    DriversLicenseState = table.Column<string>(type: "TEXT", nullable: false),
                    DriversLicenseNumber = table.Column<string>(type: "TEXT", nullable: false),
                    DriversLicenseExpiration = table.Column<DateTime>(type: "TEXT", nullable: true),
                    MvrReportDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    NextMvrDueDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DotExamDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DotExpirationDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsTmtCertified = table.Column<bool>(type: "INTEGER", nullable: false),
                    HireDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    FireDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Drivers", x => x.DriverId);
                });

            // The table holds only its generated key, so creating a task means inserting a row
            // with no other values. Log rows refer to it through TaskId.
            migrationBuilder.CreateTable(
                name: "Tasks",
                columns: table => new
                {
                    DriverTaskId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Tasks", x => x.DriverTaskId);
                });

            // Nothing here limits IsDefaultTruck to one row, so any number of trucks may be marked
            // as default.
            migrationBuilder.CreateTable(
                name: "Trucks",
                columns: table => new
                {
                    TruckId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    TruckNumber = table.Column<string>(type: "TEXT", nullable: false),
                    IsDefaultTruck = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Trucks", x => x.TruckId);
                });

            // Every text column is NOT NULL, so an unfilled entry is saved as an empty string.
            // DVIR, SpotCheck, EqInsp and Shl each pair a text column with its own completion
            // flag. The remaining flags stand alone as yes/no checks.
            migrationBuilder.CreateTable(
                name: "Logs",
                columns: table => new
                {
                    DriverLogId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DriverId = table.Column<int>(type: "INTEGER", nullable: false),
                    TruckId = table.Column<int>(type: "INTEGER", nullable: false),
                    TaskId = table.Column<int>(type: "INTEGER", nullable: false),
                    LogDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Notes = table.Column<string>(type: "TEXT", nullable: false),
                    DVIR = table.Column<string>(type: "TEXT", nullable: false),
                    IsDvirComplete = table.Column<bool>(type: "INTEGER", nullable: false),
                    SpotCheck = table.Column<string>(type: "TEXT", nullable: false),
                    IsSpotCheckComplete = table.Column<bool>(type: "INTEGER", nullable: false),
                    EqInsp = table.Column<string>(type: "TEXT", nullable: false),
                    IsEqInspComplete = table.Column<bool>(type: "INTEGER", nullable: false),
                    Shl = table.Column<string>(type: "TEXT", nullable: false),
                    IsShlComplete = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsTruckClean = table.Column<bool>(type: "INTEGER", nullable: false),
                    AreSuppliesRemoved = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsTruckEqOrganized = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsCabClean = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsKeyReturned = table.Column<bool>(type: "INTEGER", nullable: false),
                    AreWindowsUp = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsEBrakeEngaged = table.Column<bool>(type: "INTEGER", nullable: false),
                    AreChocksOut = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Logs", x => x.DriverLogId);
                    // With Cascade, deleting a driver also deletes all of that driver's log rows.
                    // The task and truck keys below behave the same way.
                    table.ForeignKey(
                        name: "FK_Logs_Drivers_DriverId",
                        column: x => x.DriverId,
                        principalTable: "Drivers",
                        principalColumn: "DriverId",
                        onDelete: ReferentialAction.Cascade);
                    // TaskId is required and must name an existing DriverTaskId, so the task row
                    // has to exist before a log can point at it.
                    table.ForeignKey(
                        name: "FK_Logs_Tasks_TaskId",
                        column: x => x.TaskId,
                        principalTable: "Tasks",
                        principalColumn: "DriverTaskId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Logs_Trucks_TruckId",
                        column: x => x.TruckId,
                        principalTable: "Trucks",
                        principalColumn: "TruckId",
                        onDelete: ReferentialAction.Cascade);
                });

            // There is one index per foreign key column. Looking up a driver's, task's or truck's
            // logs, and running the cascading deletes, can then find rows without scanning the
            // whole table.
            migrationBuilder.CreateIndex(
                name: "IX_Logs_DriverId",
                table: "Logs",
                column: "DriverId");

            migrationBuilder.CreateIndex(
                name: "IX_Logs_TaskId",
                table: "Logs",
                column: "TaskId");

            migrationBuilder.CreateIndex(
                name: "IX_Logs_TruckId",
                table: "Logs",
                column: "TruckId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Logs is dropped first because its foreign keys point at the other three tables.
            // Those three have no keys between them, so their order does not matter.
            migrationBuilder.DropTable(
                name: "Logs");

            migrationBuilder.DropTable(
                name: "Drivers");

            migrationBuilder.DropTable(
                name: "Tasks");

            migrationBuilder.DropTable(
                name: "Trucks");
        }
    }
}
