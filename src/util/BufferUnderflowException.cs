/*
 * Thrown by Buffer when a read, or a write that cannot grow, needs more bytes than remain before
 * the limit.
 */
using System;

namespace dorsalin.util {

public class BufferUnderflowException : Exception {
    public BufferUnderflowException(string msg) : base(msg) {}
}

}
