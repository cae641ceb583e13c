/*
 * Reads and saves product categories for the stored user's shop and branch, and works out whether
 * a category is shown by checking its ancestor categories. Only the parameterless constructor
 * creates the category table when it is missing. The user-taking constructor only stores the user,
 * and every filtered query here reads that user.
 */
using System.Collections.Generic;
using System.Linq;
using FendaTec.Models;

namespace FendaTec.Dao
{
    public class CategoryEntityManager : DbContext<CategoryEntity>
    {
        private UserEntity _UserEntity;

        public CategoryEntityManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(CategoryEntity).Name, false))
            {
                Db.CodeFirst.InitTables<CategoryEntity>();
            }
        }

        public CategoryEntityManager(UserEntity userEntity)
        {
            _UserEntity = userEntity;
        }

        /// <summary>
        /// 通过类目代码查询类目信息
        /// </summary>
        /// <param name="categorycodes"></param>
        /// <returns></returns>
        public List<CategoryEntity> GetCategoryEntityByCategoryCode(List<string> categorycodes)
        {
            // Matches any code in the list, then keeps only rows of the stored user's shop and
            // branch, so codes from other branches are dropped.
            return Db.Queryable<CategoryEntity>()
                .In("categorycode", categorycodes)
                .Where(i => i.shopcode == _UserEntity.shopcode && i.branchcode == _UserEntity.branchcode)
                .ToList();
        }

        #region 是否显示类目
        /// <summary>
        /// 通过类目代码获取类目的显示状态
        /// </summary>
        public string GetCategoryShowByCategoryCode(CategoryEntity c)
        {
            // Level is stored as text and parsed at each check; a top-level category has no
            // ancestors, so its own flag decides.
            if (int.Parse(c.level) == 1)
            {
                return c.isshow;
            }
            // For lower levels the category's own flag is not read; only the listed ancestor codes
            // are looked up.
            List<string> categorycodes = new List<string>();
            if (int.Parse(c.level) == 4)
            {
                categorycodes.Add(c.category3code);
                categorycodes.Add(c.category2code);
                categorycodes.Add(c.category1code);
            }
            else if (int.Parse(c.level) == 3)
            {
                categorycodes.Add(c.category2code);
                categorycodes.Add(c.category1code);
            }
            else
            {
                categorycodes.Add(c.category2code);
                categorycodes.Add(c.category1code);
            }

            var categories = GetCategoryEntityByCategoryCode(categorycodes);

            // Shown unless any found ancestor is hidden: for a level-3 category whose level-2
            // parent has "1" and whose root has "0", the loop meets "0" and returns "0". If no
            // ancestor row is found, the result stays "1".
            string show = "1";
            for (int j = 0; j < categories.Count; j++)
            {
                if (categories[j].isshow == "0")
                {
                    show = "0";
                    break;
                }
            }
            return show;
        }
        #endregion

        /// <summary>
        /// Saves the whole list in one command, inserting or updating each row by primary key, and
        /// returns the affected row count.
        /// </summary>
        public int BulkSaveOrUpdate(List<CategoryEntity> list)
        {
            return Db.Saveable(list).ExecuteCommand();
        }
    }
}
