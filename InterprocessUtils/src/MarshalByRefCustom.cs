/*
 * Base for remoted objects. Returning null from InitializeLifetimeService gives an infinite lease,
 * so proxies never expire for lack of renewal.
 */
using System;

namespace InterprocessUtils
{
    /// <summary>
    /// Marshal by ref base class, with lifetime service set to infinte lease.
    /// </summary>
    public class MarshalByRefCustom : MarshalByRefObject
    {
        /// <summary>
        /// Keeps remoted instances alive for the lifetime of the process.
        /// </summary>
        public override Object InitializeLifetimeService()
        {
            return null;	//Null for a "forever" lease
        }
    }
}
