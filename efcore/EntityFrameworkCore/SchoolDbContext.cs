/*
 * Defines the EF Core model for the School database: one set per entity, model-wide column rules,
 * and the table and relationship mapping for each entity. When the model is built,
 * ConfigureConventions sets the model-wide rules. OnModelCreating then maps each entity to a table
 * named with the common prefix inside the common schema and applies ABP's base-class
 * configuration. A few entities also declare their foreign-key relationships. The repositories do
 * not depend on these, since they join through Set<T>() on key columns. Identity user, tenant and
 * edition entities are mapped under the same prefix and schema as the school entities.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Identity;
using Volo.Saas.Editions;
using Volo.Saas.Tenants;
using Zaltavan.School.Ages;
using Zaltavan.School.AppFileDescriptors;
using Zaltavan.School.Approvals;
using Zaltavan.School.Attachments;
using Zaltavan.School.Buildings;
using Zaltavan.School.Bunks;
using Zaltavan.School.Classes;
using Zaltavan.School.Contacts;
using Zaltavan.School.Follows;
using Zaltavan.School.Grades;
using Zaltavan.School.Referrals;
using Zaltavan.School.RewardPoints;
using Zaltavan.School.Rooms;
using Zaltavan.School.Salaries;
using Zaltavan.School.SchoolGrades;
using Zaltavan.School.Schools;
using Zaltavan.School.Staffs;
using Zaltavan.School.Students;
using Zaltavan.School.Terms;

namespace Zaltavan.School.EntityFrameworkCore;

public class SchoolDbContext : AbpDbContext<SchoolDbContext>
{
    /// <summary>
    /// Each set exposes one mapped entity for querying and saving. Table names and the schema come
    /// from OnModelCreating, not from the property names.
    /// </summary>
    public DbSet<Age> Ages { get; set; }
    public DbSet<AppFileDescriptor> AppFileDescriptors { get; set; }
    public DbSet<ApprovalRecord> ApprovalRecords { get; set; }
    public DbSet<Approver> Approvers { get; set; }
    public DbSet<Leave> Leaves { get; set; }
    public DbSet<LeaveChange> LeaveChanges { get; set; }
    public DbSet<LeaveSchool> LeaveSchools { get; set; }
    public DbSet<Attachment> Attachments { get; set; }
    public DbSet<Building> Buildings { get; set; }
    public DbSet<Bunk> Bunks { get; set; }
    public DbSet<Class> Classes { get; set; }
    public DbSet<ClassCategory> ClassCategories { get; set; }
    public DbSet<ClassStaff> ClassStaffs { get; set; }
    public DbSet<ContactPerson> ContactPersons { get; set; }
    public DbSet<ContactWay> ContactWays { get; set; }
    public DbSet<Follow> Follows { get; set; }
    public DbSet<Comment> Comments { get; set; }
    public DbSet<FollowStatus> FollowStatuses { get; set; }
    public DbSet<FollowUpWay> FollowUpWays { get; set; }
    public DbSet<Grade> Grades { get; set; }
    public DbSet<Referral> Referrals { get; set; }
    public DbSet<ReferralCategory> ReferralCategories { get; set; }
    public DbSet<ReferralSettlement> ReferralSettlements { get; set; }
    public DbSet<ReferralSettlementNote> ReferralSettlementNotes { get; set; }
    public DbSet<RewardPointsHistory> RewardPointsHistories { get; set; }
    public DbSet<Room> Rooms { get; set; }
    public DbSet<Salary> Salaries { get; set; }
    public DbSet<PayItem> PayItems { get; set; }
    public DbSet<PayStructure> PayStructures { get; set; }
    public DbSet<PayStructurePayUnit> PayStructurePayUnits { get; set; }
    public DbSet<PayUnit> PayUnits { get; set; }
    public DbSet<PayUnitCategory> PayUnitCategories { get; set; }
    public DbSet<SchoolGrade> SchoolGrades { get; set; }
    public DbSet<SchoolUnit> SchoolUnits { get; set; }
    public DbSet<Staff> Staffs { get; set; }
    public DbSet<Job> Jobs { get; set; }
    public DbSet<StaffAnnualCost> StaffAnnualCosts { get; set; }
    public DbSet<StaffPayStructure> StaffPayStructures { get; set; }
    public DbSet<Student> Students { get; set; }
    public DbSet<StudentClass> StudentClasses { get; set; }
    public DbSet<StudentClassHistory> StudentClassHistories { get; set; }
    public DbSet<Term> Terms { get; set; }
    public DbSet<TermMeasureUnit> TermMeasureUnits { get; set; }
    /// <summary>
    /// These three are module entities rather than school entities; listing them here makes their
    /// tables reachable through this context.
    /// </summary>
    public DbSet<IdentityUser> Users { get; set; }
    public DbSet<Tenant> Tenants { get; set; }
    public DbSet<Edition> Editions { get; set; }

    public SchoolDbContext(DbContextOptions<SchoolDbContext> options)
        : base(options)
    {
    }

    /// <summary>
    /// The rules set here act as model-wide defaults, and per-entity configuration in
    /// OnModelCreating can still override them.
    /// </summary>
    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
    {
        // Calling the base first keeps its convention setup, so the removals below act on the
        // complete convention set.
        base.ConfigureConventions(configurationBuilder);
        // The sources are built with nullable annotations, yet null is a valid value of most strings
        // and navigations, so nullability comes from the CLR types alone.
        configurationBuilder.Conventions.Remove(typeof(NonNullableReferencePropertyConvention));
        // For example, a string property with no IsRequired or [Required] becomes a nullable
        // column, and a navigation whose key is Guid? rather than Guid forms an optional
        // relationship.
        configurationBuilder.Conventions.Remove(typeof(NonNullableNavigationConvention));
        // IClock gives local times, which Npgsql accepts only for columns without a time zone.
        configurationBuilder.Properties<DateTime>().HaveColumnType("timestamp without time zone");
        configurationBuilder.Properties<DateTime?>().HaveColumnType("timestamp without time zone");
        // Precision 18 with scale 4 allows 14 digits before the decimal point and 4 after, so the
        // largest storable magnitude is 99999999999999.9999. A value such as 1.23456 carries more
        // decimals than the column keeps.
        configurationBuilder.Properties<decimal>().HavePrecision(18, 4);
        // Nullable decimals get the same precision, so optional and required amounts are stored
        // alike.
        configurationBuilder.Properties<decimal?>().HavePrecision(18, 4);
    }

    /// <summary>
    /// Each table name is a fixed suffix added to SchoolConsts.DbTablePrefix and placed in
    /// SchoolConsts.DbSchema. Changing either constant renames or moves every table below at once,
    /// and the existing database must change with it.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder builder)
    {
        // Calling the base first lets the per-entity settings below take precedence where both
        // configure the same facet, since EF Core keeps the last value set.
        base.OnModelCreating(builder);

        // ConfigureByConvention, from ABP, maps the properties an entity inherits from ABP base
        // types, such as audit and concurrency fields. Every entity below repeats this same pair
        // of calls.
        builder.Entity<Age>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "Ages", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<AppFileDescriptor>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "AppFileDescriptors", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<ApprovalRecord>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "ApprovalRecords", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<Approver>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "Approvers", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<Leave>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "Leaves", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<LeaveChange>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "LeaveChanges", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<LeaveSchool>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "LeaveSchools", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<Attachment>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "Attachments", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<Building>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "Buildings", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        // No relationship is configured for Bunk here; the Bunk repository pairs bunks with rooms
        // through its own left join on RoomId.
        builder.Entity<Bunk>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "Bunks", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<Class>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "Classes", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<ClassCategory>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "ClassCategories", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<ClassStaff>(b =>
        {
            b.ToTable(SchoolConsts.DbTablePrefix + "ClassStaffs", SchoolConsts.DbSchema);
            b.ConfigureByConvention();
            // ClassId and StaffId are the same columns the ClassStaff repository joins on. Whether
            // each link is required, and so whether deletes cascade by default, follows from the
            // CLR type of its key.
            b.HasOne(x => x.Class).WithMany(x => x.ClassStaffs).HasForeignKey(x => x.ClassId);
            b.HasOne(x => x.Staff).WithMany(x => x.ClassStaffs).HasForeignKey(x => x.StaffId);
        });
        builder.Entity<ContactPerson>(b =>
        {
            b.ToTable(SchoolConsts.DbTablePrefix + "ContactPersons", SchoolConsts.DbSchema);
            b.ConfigureByConvention();
            // StudentId is Guid?, as the repository's join cast shows, so this relationship is
            // optional. A contact person may have no student, and EF Core's default for optional
            // relationships sets the key null on tracked dependents instead of cascading deletes.
            b.HasOne(x => x.Student).WithMany(x => x.ContactPersons).HasForeignKey(x => x.StudentId);
        });
        builder.Entity<ContactWay>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "ContactWays", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<Follow>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "Follows", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<Comment>(b =>
        {
            b.ToTable(SchoolConsts.DbTablePrefix + "Comments", SchoolConsts.DbSchema);
            b.ConfigureByConvention();
            b.HasOne(x => x.Follow).WithMany(x => x.Comments).HasForeignKey(x => x.FollowId);
        });
        builder.Entity<FollowStatus>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "FollowStatuses", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<FollowUpWay>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "FollowUpWays", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<Grade>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "Grades", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<Referral>(b =>
        {
            b.ToTable(SchoolConsts.DbTablePrefix + "Referrals", SchoolConsts.DbSchema);
            b.ConfigureByConvention();
            // On Student, the collection of these referrals is named Referrers.
            b.HasOne(x => x.Student).WithMany(x => x.Referrers).HasForeignKey(x => x.StudentId);
            // WithMany() with no argument gives ReferralCategory no collection of referrals, so
            // this link can only be followed from the referral side.
            b.HasOne(x => x.ReferralCategory).WithMany().HasForeignKey(x => x.ReferralCategoryId);
        });
        builder.Entity<ReferralCategory>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "ReferralCategories", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<ReferralSettlement>(b =>
        {
            b.ToTable(SchoolConsts.DbTablePrefix + "ReferralSettlements", SchoolConsts.DbSchema);
            b.ConfigureByConvention();
            // Like the category link, a settlement points to its referral without the referral
            // holding a list of settlements.
            b.HasOne(x => x.Referral).WithMany().HasForeignKey(x => x.ReferralId);
        });
        builder.Entity<ReferralSettlementNote>(b =>
        {
            b.ToTable(SchoolConsts.DbTablePrefix + "ReferralSettlementNotes", SchoolConsts.DbSchema);
            b.ConfigureByConvention();
            b.HasOne(x => x.ReferralSettlement).WithMany(x => x.ReferralSettlementNotes).HasForeignKey(x => x.ReferralSettlementId);
        });
        builder.Entity<RewardPointsHistory>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "RewardPointsHistories", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<Room>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "Rooms", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<Salary>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "Salaries", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<PayItem>(b =>
        {
            b.ToTable(SchoolConsts.DbTablePrefix + "PayItems", SchoolConsts.DbSchema);
            b.ConfigureByConvention();
            b.HasOne(x => x.Salary).WithMany(x => x.PayItems).HasForeignKey(x => x.SalaryId);
        });
        builder.Entity<PayStructure>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "PayStructures", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        // This entity links pay structures and pay units many-to-many: each row points to one of
        // each, and both sides list their link rows as PayStructurePayUnits.
        builder.Entity<PayStructurePayUnit>(b =>
        {
            b.ToTable(SchoolConsts.DbTablePrefix + "PayStructurePayUnits", SchoolConsts.DbSchema);
            b.ConfigureByConvention();
            b.HasOne(x => x.PayStructure).WithMany(x => x.PayStructurePayUnits).HasForeignKey(x => x.PayStructureId);
            b.HasOne(x => x.PayUnit).WithMany(x => x.PayStructurePayUnits).HasForeignKey(x => x.PayUnitId);
        });
        builder.Entity<PayUnit>(b =>
        {
            b.ToTable(SchoolConsts.DbTablePrefix + "PayUnits", SchoolConsts.DbSchema);
            b.ConfigureByConvention();
            b.HasOne(x => x.PayUnitCategory).WithMany(x => x.PayUnits).HasForeignKey(x => x.PayUnitCategoryId);
        });
        builder.Entity<PayUnitCategory>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "PayUnitCategories", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<SchoolGrade>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "SchoolGrades", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<SchoolUnit>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "SchoolUnits", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<Staff>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "Staffs", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<Job>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "Jobs", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<StaffAnnualCost>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "StaffAnnualCosts", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<StaffPayStructure>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "StaffPayStructures", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<Student>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "Students", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        // Each row links one student to one class, and both ends list these rows as
        // StudentClasses.
        builder.Entity<StudentClass>(b =>
        {
            b.ToTable(SchoolConsts.DbTablePrefix + "StudentClasses", SchoolConsts.DbSchema);
            b.ConfigureByConvention();
            b.HasOne(x => x.Student).WithMany(x => x.StudentClasses).HasForeignKey(x => x.StudentId);
            b.HasOne(x => x.Class).WithMany(x => x.StudentClasses).HasForeignKey(x => x.ClassId);
        });
        // This mapping uses the same two keys as StudentClass but its own table and collections,
        // so history rows never appear in StudentClasses.
        builder.Entity<StudentClassHistory>(b =>
        {
            b.ToTable(SchoolConsts.DbTablePrefix + "StudentClassHistories", SchoolConsts.DbSchema);
            b.ConfigureByConvention();
            b.HasOne(x => x.Student).WithMany(x => x.StudentClassHistories).HasForeignKey(x => x.StudentId);
            b.HasOne(x => x.Class).WithMany(x => x.StudentClassHistories).HasForeignKey(x => x.ClassId);
        });
        builder.Entity<Term>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "Terms", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<TermMeasureUnit>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "TermMeasureUnits", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        // Users, tenants and editions follow the same prefix-and-schema naming rule as the school
        // tables.
        builder.Entity<IdentityUser>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "Users", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<Tenant>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "Tenants", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
        builder.Entity<Edition>(b => { b.ToTable(SchoolConsts.DbTablePrefix + "Editions", SchoolConsts.DbSchema); b.ConfigureByConvention(); });
    }
}
