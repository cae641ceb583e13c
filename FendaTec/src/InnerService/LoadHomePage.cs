/*
 * Declares LoadHomePage as an empty class with no fields, methods or constructors.
 */
using FendaTec.Core;
using FendaTec.Services;
using Microsoft.Win32;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Core.Container;
using FendaTec.Utils;
using FendaTec.Bizlogic;

namespace FendaTec.InnerService
{
    public class LoadHomePage
    {

    }
}
