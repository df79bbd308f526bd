/*
 * Caps Lucene's term-frequency factor at 1, so repeats add nothing. DefaultSimilarity gives
 * sqrt(4)=2 for four hits, which becomes 1.
 */
using System;
using System.Linq;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Analysis.TokenAttributes;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.Search.Payloads;
using Lucene.Net.Search.Similarities;

namespace NCIndex
{
    // http://osdir.com/ml/lucene-net-user/2010-02/msg00129.html
    public class Similarity : DefaultSimilarity  
    {
        public override float Tf(float freq)
        {
            return Math.Min(base.Tf(freq), 1);
        }
    }
}
