/*
 * Plain entity holding an employee's identifier, first name and last name.
 */
namespace FendaTec.Dao
{
    public class Employee
    {
        public int EmployeeID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
