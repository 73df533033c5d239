using UnityEngine;

public static class GenerateMath
{
	public static int lower_bound = 0;
	public static int upper_bound = 199;
	public static string GenerateMathRiddle(string answerLocation)
	{
		// A nonzero TEMP_MATH_COMPLEXITY overrides the random count; it must be 3 to 6, since the
		// fallback branch writes five operators.
		int tempComplexityLevel = (int)PlayerAttributes.Instance.GetAttribute("TEMP_MATH_COMPLEXITY");

		int operandCount = Random.Range(4, 7); // Will give 4, 5, or 6
		if (tempComplexityLevel != 0)
		{
			Debug.Log(tempComplexityLevel);
			operandCount = tempComplexityLevel;
		}


		//GENERATE the operands to use based on complexity
		string[] operands = new string[operandCount - 1];

		//Complexity1 means 2 operands that are simple, just + and -
		if (operandCount == 3)
		{
			operands[0] = "+";
			operands[1] = "-";
		}
		//Complexity2 means 3 operands of simple plus and minus and simple multiplication by two digit number
		else if (operandCount == 4)
		{
			operands[0] = "x";
			operands[1] = "+";
			operands[2] = "-";
		}
		else if (operandCount == 5)
		{
			operands[0] = "x";
			operands[1] = "+";
			operands[2] = "-";
			operands[3] = "-";
		}
		else
		{
			operands[0] = "x";
			operands[1] = "+";
			operands[2] = "-";
			operands[3] = "-";
			operands[4] = "+";
		}

		int sum = 0;
		int[] variables = new int[operandCount];

		// Shuffles and rerolls until the result falls within [lower_bound, upper_bound]; this
		// loops forever if no mix can reach that range.
		do
		{
			//randomize the order of the operands
			for (int i = 0; i < operands.Length; i++)
			{
				string tmp = operands[i];
				// A Fisher–Yates shuffle: each slot swaps with itself or a later slot.
				int rand = Random.Range(i, operands.Length);
				operands[i] = operands[rand];
				operands[rand] = tmp;
			}

			//get random operands
			for (int i = 0; i < variables.Length; i++)
			{
				// Each operand is 9 to 17; the int overload of Random.Range excludes 18.
				variables[i] = Random.Range(9, 18);
			}

			//call function to get the sum using the operands
			sum = SimpleMathParser(operands, variables);
		}
		//make sure the correct answer is between the range we are given
		while (sum > upper_bound || sum < lower_bound);

		//get the puzzle string
		string math_prompt = GetOperandString(operands[0], variables[0], variables[1]);
		for (int i = 1; i < operands.Length; i++)
		{
			math_prompt += GetOperandString(operands[i], variables[i + 1]);
		}
		math_prompt += ". What is the result?";

		PlayerAttributes.Instance.SetAttribute(answerLocation, sum);

		return math_prompt;
	}

	public static string GetOperandString(string operand, int arg1, int arg2 = -1)
	{
		switch (operand)
		{
			case "x":
				// An arg2 of -1 marks a follow-up phrase, so a real second operand of -1 would be
				// misread as one.
				if (arg2 != -1)
					return "Multiply " + arg1 + " by " + arg2;
				return ", multiply by " + arg1;
			case "-":
				if (arg2 != -1)
					return "Subtract " + arg2 + " from " + arg1;
				return ", subtract " + arg1;
			case "+":
				if (arg2 != -1)
					return "Add " + arg1 + " to " + arg2;
				return ", add " + arg1;
			default:
				if (arg2 != -1)
					return "Add " + arg1 + " to " + arg2;
				return ", add " + arg1;
		}
	}

	public static int SimpleMathParser(string[] operands, int[] variables)
	{
		int sum = variables[0];
		for (int i = 0; i < operands.Length; i++)
		{
			switch (operands[i])
			{
				case "x":
					sum *= variables[i + 1];
					break;
				case "-":
					sum -= variables[i + 1];
					break;
				case "+":
					sum += variables[i + 1];
					break;
				default:
					sum += variables[i + 1];
					break;
			}
		}
		return sum;
	}
}
