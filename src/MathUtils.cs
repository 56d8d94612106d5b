/*
 * Sets, clears or tests one bit of a 32-bit value; a position outside 0 to 31 returns the value
 * unchanged, or 0 from BitTest.
 */
using UnityEngine;

public class MathUtils
{
	//设置指定bit为为1
	public static ulong BitSet(uint data, int nBit)
	{
		if ((nBit >= 0) && (nBit < 32))
		{
			// e.g. BitSet(4, 0) gives 5.
			data |= (uint)(1 << nBit);
		}

		return data;
	}

	//将指定的bit为设置为0
	public static ulong BitReset(uint data, int nBit)
	{
		if ((nBit >= 0) && (nBit < 32))
		{
			data &= ~(uint)(1 << nBit);
		}

		return data;
	}

	//测试指定bit是否为1，是返回1；不是返回0；
	public static int BitTest(uint data, int nBit)
	{
		int nResult = 0;
		if ((nBit >= 0) && (nBit < 32))
		{
			data &= (uint)(1 << nBit);
			if (data != 0)
			{
				nResult = 1;
			}
		}

		return nResult;
	}
}
