namespace FendaTec.Services.Login
{
    using AutoMapper;
    using Newtonsoft.Json.Linq;
    using System.Windows.Forms;
    using FendaTec.Actions;
    using FendaTec.Models;

    public partial class AfterLoginService : ServiceSupplyLogic
    {
    }
}
