/*
 * Empty marker attribute that may be applied only to constructors.
 */
using System;


namespace FendaTec.Core.Container
{
    [AttributeUsage(AttributeTargets.Constructor)]
    public class InjectionAttribute : Attribute
    {
    }
}
