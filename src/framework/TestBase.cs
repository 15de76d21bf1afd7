/*
 * Gives tests empty setUp, tearDown and configure hooks to override, console output through debug,
 * and assertTrue, which throws a plain Exception prefixed "failure: " when the condition is false.
 */
namespace dorsalin.framework;

using System;
using dorsalin.log;

/// <summary>
/// Test base with LogCapability + configure(Configuration).
/// </summary>
public class TestBase : LogCapability, Configurable
{
        public virtual void setUp() {}
        public virtual void tearDown() {}

        public virtual void configure(Configuration conf) {}

        public void debug(String msg) {
                Console.WriteLine(msg);
        }

        public void assertTrue(String msg, bool status)
        {
                if (!status)
                        throw new Exception("failure: " + msg);
        }
}
