// Part of the stand-in for the app's server: the demo account made by --seed-demo, for trying the
// app by hand. Tests seed what they need through the app's own endpoints instead.
namespace ZenlaNor.Server;

public static class Seed
{
    public const string DemoEmail = "demo@zenlanor.example";
    public const string DemoPassword = "Demo1234";

    public static void Demo(Store store)
    {
        lock (store.Sync)
        {
            var person = store.EnsurePerson(DemoEmail, DemoPassword, "Dana", "Demo", "555-0100");
            var a = new Account
            {
                Id = store.NewId(),
                Key = Secrets.NewKey(),
                CompanyName = "Demo Company",
                OwnerEmail = person.Email,
                ContactName = "Dana Demo",
                Phone = "555-0100",
                CreatedUtc = DateTime.UtcNow,
            };
            var today = a.LocalNow.Date;
            a.PayPeriodStartDate = Api.Date(TimeMath.StartOfWeek(a, today));
            store.Accounts[a.Id] = a;
            a.Departments.Add(new Department { Id = store.NewId(), Name = "Field", Code = "F" });
            a.Departments.Add(new Department { Id = store.NewId(), Name = "Office", Code = "O" });
            a.Jobs.Add(new JobRec { Id = store.NewId(), Name = "Installation", Code = "INST" });
            a.Jobs.Add(new JobRec { Id = store.NewId(), Name = "Repair", Code = "REP" });
            // The owner is also an employee ("admin,employee"), so every menu tile shows.
            var owner = new EmployeeRec { Id = store.NewId() };
            owner.Fields["EmployeeNumber"] = "1";
            owner.Fields["FirstName"] = "Dana";
            owner.Fields["LastName"] = "Demo";
            owner.Fields["EmailAddress"] = person.Email;
            owner.Fields["LocalGMT"] = a.LocalUTCOffset;
            owner.Fields["DefaultDepartmentID"] = a.Departments[0].Id.ToString(Api.Inv);
            owner.Fields["ManagerID"] = "0";
            owner.Fields["EmployeeDepartmentTransfering"] = "On";
            owner.Fields["AllowJobSelection"] = "On";
            a.Employees.Add(owner);
            Console.WriteLine($"[seed] demo account {a.Id} \"{a.CompanyName}\": log in as {DemoEmail} / {DemoPassword}");
        }
    }
}
