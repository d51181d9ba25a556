// Effect of the Renderer: 2D slices through the transfer function, the entry and exit maps of the
// volume's box, the ray caster and the filter of its result. Shader model 3.0.

float4x4 xViewProjection;
float4x4 viewRotation;
float4x4 lightRotation;

float slicePos;
float ambientIntensity;
float diffuseIntensity;
float specularIntensity;
float specularSize;
float stepSize;
float gradientOffset;

// 1 slices across X, 2 across Y, 3 across Z.
int viewingDirection;
int sizeX;
int sizeY;
int sizeZ;
bool highQuality;

texture tex_volume;
texture tex_transfer;
texture tex_entry;
texture tex_exit;
texture tex_finished;

sampler3D volumeSampler = sampler_state { Texture = <tex_volume>; MinFilter = Linear; MagFilter = Linear; AddressU = Clamp; AddressV = Clamp; AddressW = Clamp; };
sampler2D transferSampler = sampler_state { Texture = <tex_transfer>; MinFilter = Point; MagFilter = Point; AddressU = Clamp; AddressV = Clamp; };
sampler2D entrySampler = sampler_state { Texture = <tex_entry>; MinFilter = Point; MagFilter = Point; };
sampler2D exitSampler = sampler_state { Texture = <tex_exit>; MinFilter = Point; MagFilter = Point; };
sampler2D linearSampler = sampler_state { Texture = <tex_finished>; MinFilter = Linear; MagFilter = Linear; };
sampler2D pointSampler = sampler_state { Texture = <tex_finished>; MinFilter = Point; MagFilter = Point; };

struct QuadOut
{
	float4 position : POSITION;
	float2 tex : TEXCOORD0;
	float4 screen : TEXCOORD1;
};

struct BoxOut
{
	float4 position : POSITION;
	float3 volume : TEXCOORD0;
};

// The transfer texture is 4096 wide: density d (0 to 65535 in the 16-bit texture) lies at u = d / 4096.
float4 Transfer(float density)
{
	return tex2Dlod(transferSampler, float4(density * 65535.0 / 4096.0, 0.5, 0, 0));
}

float Density(float3 position)
{
	return tex3Dlod(volumeSampler, float4(position, 0)).r;
}

// Texture coordinates of the pixel on the screen, from its clip-space position.
float2 ScreenTex(float4 screen)
{
	return screen.xy / screen.w * float2(0.5, -0.5) + 0.5;
}

QuadOut QuadVS(float4 position : POSITION, float2 tex : TEXCOORD0)
{
	QuadOut output;
	output.position = mul(position, xViewProjection);
	output.tex = tex;
	output.screen = output.position;
	return output;
}

// The slice at slicePos across the axis viewingDirection; the quad spans the other two axes.
float4 TransferlookupPS(QuadOut input) : COLOR0
{
	float3 position = float3(input.tex.x, input.tex.y, slicePos);
	if (viewingDirection == 1)
		position = float3(slicePos, input.tex.x, input.tex.y);
	else if (viewingDirection == 2)
		position = float3(input.tex.x, slicePos, input.tex.y);
	return Transfer(Density(position));
}

// The box is centred on the origin and size * 1.5 / 25 long on each axis; each point is coloured
// with its position in volume coordinates, 0 to 1 per axis.
BoxOut DepthmapVS(float4 position : POSITION)
{
	BoxOut output;
	output.position = mul(position, xViewProjection);
	output.volume = position.xyz / (float3(sizeX, sizeY, sizeZ) * 1.5 / 25) + 0.5;
	return output;
}

float4 DepthmapPS(BoxOut input) : COLOR0
{
	return float4(input.volume, 1);
}

// Casts a ray from the entry to the exit point of the pixel, front to back.
float4 RaycastPS(QuadOut input) : COLOR0
{
	float2 screen = ScreenTex(input.screen);
	float3 entry = tex2D(entrySampler, screen).xyz;
	float4 exitPoint = tex2D(exitSampler, screen);
	if (exitPoint.a == 0)
		return float4(0, 0, 0, 0);
	float3 ray = exitPoint.xyz - entry;
	float rayLength = length(ray);
	float stepLength = highQuality ? stepSize / 4 : stepSize;
	float3 direction = ray / max(rayLength, 0.0001);

	// gradientOffset 100 takes the neighbours one voxel away.
	float3 offset = gradientOffset / 100 / float3(sizeX, sizeY, sizeZ);
	// Towards the eye and the light, which lightRotation turns about the eye, in volume coordinates.
	float3 eye = normalize(mul((float3x3)viewRotation, float3(0, 0, 1)));
	float3 light = normalize(mul((float3x3)viewRotation, mul(float3(0, 0, 1), (float3x3)lightRotation)));
	float3 halfway = normalize(light + eye);

	float4 color = float4(0, 0, 0, 0);
	float travelled = 0;
	for (int outer = 0; outer < 8 && travelled < rayLength && color.a < 0.95; outer++)
	{
		for (int i = 0; i < 255 && travelled < rayLength && color.a < 0.95; i++)
		{
			float3 position = entry + direction * travelled;
			float4 voxel = Transfer(Density(position));
			if (voxel.a > 0)
			{
				float3 gradient = float3(
					Density(position + float3(offset.x, 0, 0)) - Density(position - float3(offset.x, 0, 0)),
					Density(position + float3(0, offset.y, 0)) - Density(position - float3(0, offset.y, 0)),
					Density(position + float3(0, 0, offset.z)) - Density(position - float3(0, 0, offset.z)));
				float3 normal = -gradient / max(length(gradient), 0.00001);
				// The slider hands on specular intensity from 0 to 2000.
				float3 lit = voxel.rgb * (ambientIntensity + diffuseIntensity * saturate(dot(normal, light)))
					+ specularIntensity / 1000 * pow(saturate(dot(normal, halfway)), specularSize);
				color.rgb += (1 - color.a) * voxel.a * lit;
				color.a += (1 - color.a) * voxel.a;
			}
			travelled += stepLength;
		}
	}
	return color;
}

float4 FilterPS(QuadOut input) : COLOR0
{
	return tex2D(linearSampler, ScreenTex(input.screen));
}

float4 DontFilterPS(QuadOut input) : COLOR0
{
	return tex2D(pointSampler, ScreenTex(input.screen));
}

technique Transferlookup
{
	pass P0
	{
		AlphaBlendEnable = false;
		CullMode = None;
		VertexShader = compile vs_3_0 QuadVS();
		PixelShader = compile ps_3_0 TransferlookupPS();
	}
}

technique GenerateDepthmap
{
	pass P0
	{
		AlphaBlendEnable = false;
		VertexShader = compile vs_3_0 DepthmapVS();
		PixelShader = compile ps_3_0 DepthmapPS();
	}
}

technique Raycast
{
	pass P0
	{
		AlphaBlendEnable = false;
		CullMode = None;
		ZEnable = false;
		VertexShader = compile vs_3_0 QuadVS();
		PixelShader = compile ps_3_0 RaycastPS();
	}
}

technique Filter
{
	pass P0
	{
		AlphaBlendEnable = false;
		CullMode = None;
		ZEnable = false;
		VertexShader = compile vs_3_0 QuadVS();
		PixelShader = compile ps_3_0 FilterPS();
	}
}

technique DontFilter
{
	pass P0
	{
		AlphaBlendEnable = false;
		CullMode = None;
		ZEnable = false;
		VertexShader = compile vs_3_0 QuadVS();
		PixelShader = compile ps_3_0 DontFilterPS();
	}
}
