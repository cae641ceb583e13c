/*
 * Fetches the antipluginswitch value from Api and saves it through AntIpLugInInfoContext as one
 * ILoadDataFactory loading step.
 */
using FendaTec.Core;
using FendaTec.Dao;
using FendaTec.Dao.Contexts;


namespace FendaTec.Core.LoadDataImplements
{
    class LoadingAntIpLugInInfo : ILoadDataFactory
    {        
        public override void Action(object state)
        {   
            var data = new Api().GetAntIpLugInInfo();
            string antipluginswitch = data.antipluginswitch;
            new AntIpLugInInfoContext().Save(antipluginswitch);
        }
    }
}
