/*
 * Declares an empty generic class with two type parameters and no members.
 */
using System.Collections.Generic;

namespace FenbeTec
{
    public class List<T1,T2>
    {
    }
}
