/*
 * Checks that a purchase through the payment singleton, with an agent as its delegate, gets no
 * answer during Buy and exactly one false answer on the next PlayerLoop frame.
 */
using System.Collections.Generic;
using Funplus;
using UnityEngine;
using Xunit;

[Collection("PlayerLoop")]
public class PaymentTests
{
	[Fact]
	public void PurchaseIsAnsweredUnpaidOnTheNextFrame()
	{
		FunplusPaymentAgent agent = new FunplusPaymentAgent();
		List<bool> answers = new List<bool>();
		agent.OnBuyCallBack += answers.Add;
		FunplusPayment.Instance.SetDelegate(agent);

		FunplusPayment.Instance.Buy("gold_1", "1|");
		Assert.Empty(answers);
		PlayerLoop.Frame();

		Assert.Equal(new[] { false }, answers);
	}
}
