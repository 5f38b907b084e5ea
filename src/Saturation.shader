// RenderImage's material: each pixel goes from its grey (its luminance) to its colour by _Saturation.
Shader "Hidden/Saturation" {
    Properties {
        _MainTex ("Texture", 2D) = "white" {}
        _Saturation ("Saturation", Range(0, 1)) = 1
    }
    SubShader {
        Cull Off ZWrite Off ZTest Always
        Pass {
            CGPROGRAM
            #pragma vertex vert_img
            #pragma fragment frag
            #include "UnityCG.cginc"

            sampler2D _MainTex;
            float _Saturation;

            fixed4 frag (v2f_img i) : SV_Target {
                fixed4 color = tex2D(_MainTex, i.uv);
                float grey = dot(color.rgb, float3(0.299, 0.587, 0.114));
                color.rgb = lerp(grey.xxx, color.rgb, _Saturation);
                return color;
            }
            ENDCG
        }
    }
}
