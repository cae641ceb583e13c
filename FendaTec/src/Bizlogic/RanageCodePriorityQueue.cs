/*
 * Picks, from a list of candidate codes, the ones closest to a given code when both are cut into
 * tokens at a separator. SearchMinWeigth scores each candidate with a token-level edit distance.
 * It pushes the (candidate, distance) pairs into a 1-based binary min-heap kept in _PriorityQueue
 * and N, then pops from the top while the distance equals the smallest. Both heap fields are
 * rebuilt on every search.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FendaTec.Bizlogic
{
    public class RanageCodePriorityQueue
    {
        /// <summary>
        /// Slot 0 stays empty: the children of slot k sit at 2k and 2k+1, N counts the filled
        /// slots, and slot 1 holds the smallest distance.
        /// </summary>
        KeyValuePair<string, int>[] _PriorityQueue;
        int N;

        /// <summary>
        /// Returns every candidate tied at the minimum distance, in pop order, and that order is
        /// not fixed among ties. Example: s = "A_B" and lst = ["A_C", "B_B", "X_Y"] give distances
        /// 1, 1 and 2, so the result is "A_C" and "B_B".
        /// </summary>
        public List<string> SearchMinWeigth(string s, List<string> lst, char spiltChar = '_')
        {
            _PriorityQueue = new KeyValuePair<string, int>[lst.Count + 2];
            N = 0;
            List<string> r = new List<string>();
            lst.ForEach(i =>
            {
                int distance = MinDistanceBySplit(s.Split(spiltChar), i.Split(spiltChar));
                Insert(i, distance);
            });
            KeyValuePair<string, int> kvw = Peek();
            int minDistance = kvw.Value;
            r.Add(kvw.Key);
            DelTop();
            kvw = Peek();
            // Distances are never negative, so the -1 that an empty heap returns also ends this
            // loop.
            while (kvw.Value == minDistance)
            {
                r.Add(kvw.Key);
                DelTop();
                kvw = Peek();
                if (kvw.Value == -1)
                    break;
            }
            return r;
        }

        KeyValuePair<string, int> Peek()
        {
            if (N == 0)
                return new KeyValuePair<string, int>("", -1);
            return _PriorityQueue[1];
        }

        /// <summary>
        /// Moves the last pair to the root, shrinks N and sinks the new root; the removed pair
        /// stays beyond N and is not read again.
        /// </summary>
        void DelTop()
        {
            Exch(1, N);
            N--;
            Sink(1);
        }

        /// <summary>
        /// 插入优先级队列
        /// </summary>
        private void Insert(string key, int value)
        {
            N++;
            _PriorityQueue[N] = new KeyValuePair<string, int>(key, value);
            Swim(N);
        }

        /// <summary>
        /// With two children it swaps with the smaller one (the right one on a tie); with one child
        /// it checks only the left. Recursion stops once k is no larger than its children.
        /// </summary>
        private void Sink(int k)
        {
            int j = k * 2;
            int j1 = k * 2 + 1;
            if (j1 <= N)
            {
                if (_PriorityQueue[j].Value < _PriorityQueue[j1].Value && _PriorityQueue[j].Value < _PriorityQueue[k].Value)
                {
                    Exch(j, k);
                    Sink(j);
                }
                else if (_PriorityQueue[j1].Value < _PriorityQueue[k].Value)
                {
                    Exch(j1, k);
                    Sink(j1);
                }
            }
            else if (j <= N && j1 > N && _PriorityQueue[j].Value < _PriorityQueue[k].Value)
            {
                Exch(j, k);
                Sink(j);
            }
        }

        private void Swim(int k)
        {
            if (k > 1 && _PriorityQueue[k / 2].Value > _PriorityQueue[k].Value)
            {
                Exch(k, k / 2);
                Swim(k / 2);
            }
        }

        private void Exch(int i, int j)
        {
            KeyValuePair<string, int> t = _PriorityQueue[i];
            _PriorityQueue[i] = _PriorityQueue[j];
            _PriorityQueue[j] = t;
        }



        /// <summary>
        /// 对切割后的字符进行的编辑距离计算
        /// </summary>
        /// <param name="s1"></param>
        /// <param name="s2"></param>
        /// <returns></returns>
        int MinDistanceBySplit(string[] s1, string[] s2)
        {
            // dp[i, j] is the number of token inserts, deletes or replacements that turn the first
            // i tokens of s1 into the first j of s2; tokens match by ordinal string.Equals.
            // Example: [A, B, C] to [A, C] gives 1.
            int[,] dp = new int[s1.Length + 1, s2.Length + 1];
            for (int i = 0; i <= s1.Length; i++)
            {
                dp[i, 0] = i;
            }
            for (int j = 0; j <= s2.Length; j++)
            {
                dp[0, j] = j;
            }
            for (int i = 0; i < s1.Length; i++)
            {
                for (int j = 0; j < s2.Length; j++)
                {
                    if (!s1[i].Equals(s2[j]))
                    {
                        dp[i + 1, j + 1] = Math.Min(Math.Min(dp[i, j], dp[i + 1, j]), dp[i, j + 1]) + 1;
                    }
                    else
                    {
                        dp[i + 1, j + 1] = dp[i, j];
                    }
                }
            }
            return dp[s1.Length, s2.Length];
        }

        /// <summary>
        /// Same recurrence over single characters, e.g. "abc" to "abd" gives 1.
        /// </summary>
        int MinDistance(string s1, string s2)
        {
            int[,] dp = new int[s1.Length + 1, s2.Length + 1];
            for (int i = 0; i <= s1.Length; i++)
            {
                dp[i, 0] = i;
            }
            for (int j = 0; j <= s2.Length; j++)
            {
                dp[0, j] = j;
            }
            for (int i = 0; i < s1.Length; i++)
            {
                for (int j = 0; j < s2.Length; j++)
                {
                    if (s1[i] != s2[j])
                    {
                        dp[i + 1, j + 1] = Math.Min(Math.Min(dp[i, j], dp[i + 1, j]), dp[i, j + 1]) + 1;
                    }
                    else
                    {
                        dp[i + 1, j + 1] = dp[i, j];
                    }
                }
            }
            return dp[s1.Length, s2.Length];
        }
    }
}
