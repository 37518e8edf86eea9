/*
 * Builds a GUID whose last six bytes hold the current local time: two bytes of day count since a
 * fixed base date and four bytes of scaled time since midnight. The other ten bytes stay random.
 */
using System;

namespace DalvaRix.Data
{
    public class Comb
    {
        public static Guid NewComb()
        {
            byte[] tempData = Guid.NewGuid().ToByteArray();
            //得到日期结果
            DateTime tempdt = new DateTime(1900, 1, 1);
            DateTime now = DateTime.Now;

            TimeSpan days = new TimeSpan(now.Ticks - tempdt.Ticks);
            TimeSpan tempMS = new TimeSpan(now.Ticks - (new DateTime(now.Year, now.Month, now.Day).Ticks));

            //Convert into a byte array，And restore according to the high memory bytes
            byte[] daybyte = BitConverter.GetBytes(days.Days);
            // Milliseconds since midnight divided by 3.333333; for example, one second after
            // midnight gives 300.
            byte[] tempbyteMS = BitConverter.GetBytes((long)(tempMS.TotalMilliseconds / 3.333333));

            //翻转字节数组
            Array.Reverse(daybyte);
            // On a little-endian machine, reversing puts the most significant byte first, so the
            // copies below place the low 16 bits of the day count in bytes 10–11 and the low 32
            // bits of the time in bytes 12–15.
            Array.Reverse(tempbyteMS);

            //还原到Guid中
            Array.Copy(daybyte, daybyte.Length - 2, tempData, tempData.Length - 6, 2);
            Array.Copy(tempbyteMS, tempbyteMS.Length - 4, tempData, tempData.Length - 4, 4);

            return new Guid(tempData);
        }
    }
}
