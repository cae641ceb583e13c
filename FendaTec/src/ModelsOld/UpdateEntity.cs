/*
 * Response wrapper: a Data payload, success as text, a numeric errorCode and errorMsg.
 */
using System;
using FendaTec.Services.Common;

namespace FendaTec.ModelsOld
{
    public class UpdateEntity
    {
        public Data data { get; set; }
        public String success { get; set; }
        public int errorCode { get; set; }
        public String errorMsg { get; set; }

    }
}
