/*
 * Holds a list of signals, each carrying an integer id and a category index.
 */
using System.Collections.Generic;

namespace smartALF.Revoloud
{

    public class Root
    {
        public List<Signal> signals { get; set; }
    }
    public class Signal
    {
        public int id { get; set; }
        public int category_index { get; set; }
    }
}
