/*
 * Inserts or updates Employee rows by primary key through the inherited Db client, one at a time
 * or as a list. The parameterless constructor creates the table when it is missing.
 */
using System.Collections.Generic;
using FendaTec.Models;
using SqlSugar;
using FendaTec.Manager;

namespace FendaTec.Dao
{
    public class EmployeeManager : DbContext<Employee>
    {
        UserEntity _UserEntity;
        public EmployeeManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(Employee).Name))
            {
                Db.CodeFirst.InitTables<Employee>();
            }
        }
        public EmployeeManager(UserEntity userEntity)
        {
            _UserEntity = userEntity;
        }

        public int SaveOrUpdateEmployee(Employee e)
        {
            return Db.Saveable<Employee>(e).ExecuteCommand();
        }
        public int SaveOrUpdateEmployee(List<Employee> lst)
        {
            return Db.Saveable<Employee>(lst).ExecuteCommand();
        }

       
    }
}
