/*
 * Internal delegate for a handler taking one string, returning nothing.
 */
namespace FendaTec.Services.Common
{
    delegate void MyDelegate(string content);
}
