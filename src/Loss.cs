namespace Brimerel.MassCalculator
{
	/// <summary>
	/// The collected loss species of a chemical
	/// </summary>
	internal class Loss : Chunk
	{
		internal Loss(Core core)
			: base(core)
		{
		}

		/// <summary>
		/// Always false, which marks this chunk as a loss rather than an adduct.
		/// </summary>
		public override bool? IsAdduct
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// The clone shares the same Core, and CopyTo carries the content across.
		/// </summary>
		public override Chunk Clone()
		{
			Loss loss = new Loss(this.Core);
			CopyTo(loss);
			return loss;
		}
	}
}
