/*
 * Links a block to a stack location for a given owning BlockStack. The owner is fixed at
 * construction; Block and Location can be replaced later.
 */
namespace Fensania.Models
{
    public class ShadowQuad
    {
        private BlockStack owner;
        private BlockStackLocation location;

        public ShadowQuad(BlockStack owner, Block block, BlockStackLocation location)
        {
            this.owner = owner;
            this.Block = block;
            this.location = location;
        }

        public BlockStack Owner
        {
            get { return this.owner; }
        }

        public Block Block { get; set; }

        public BlockStackLocation Location
        {
            get { return this.location; }
            set { this.location = value; }
        }

    }
}
