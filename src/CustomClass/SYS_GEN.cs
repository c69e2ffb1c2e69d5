using System.Collections.Generic;

namespace CustomClass
{
    /// <summary>Carries the parameter values gathered for a call, in the order they are added.</summary>
    public class SYS_GEN
    {
        public object Param = new List<object>();
    }
}
