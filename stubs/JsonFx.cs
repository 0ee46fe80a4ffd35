// Stand-in for JsonFx: BallControl imports JsonFx.Json and uses none of it, so only the namespace stands here.
namespace JsonFx.Json { }
