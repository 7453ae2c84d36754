/*
 * Measures round-trip times to each region's cloud host with Unity's Ping and chooses the server
 * address to connect to. PingRegion is called repeatedly, caching resolved IPs, counting successes
 * per region and adding positive times into a total per host. BestRegion then takes the host with
 * the lowest total, prefers the player's configured region when that is close enough, and sets
 * comprobado, which NetworkManager waits for.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class PingPhoton : MonoBehaviour{
    
    public delegate void PingDelegate(int ping);

    public enum Region
    {   
       
        EU = 0,
        US = 1,
        JP = 2,
        ASIA = 3
    }

    /// <summary>
    /// Address of the player's configured region, compared with the keys of resultados.
    /// </summary>
    private static string stringKeyTuRegionEnResultados =string.Empty;

    public static int pingTuRegion = -1;

    public static int contadorExitosAmerica = 0;
    public static int contadorExitosEuropa = 0;
    public static int contadorExitosAsia = 0;
    public static int contadorExitosJapon = 0;

    private const int numPingNecesarios = 12;
    private const int pingFallo = 210;

    /// <summary>
    /// Host name to resolved IP, so each host is resolved only once.
    /// </summary>
    private static Hashtable Servers = new Hashtable();
    /// <summary>
    /// Host name to the sum in milliseconds of its positive ping times. Failed pings add nothing.
    /// </summary>
    private static Hashtable resultados = new Hashtable();
  
    private static int MAXREGIONS = 4;

    public static string regionElegida = string.Empty;

    public static bool comprobado = false;
    
    /// <summary>
    /// One count across all regions; it limits the loops in NetworkManager.CheckPings.
    /// </summary>
    public static int numPingsHechos = 0;
    public static int minPingRegion = 999;

    public static IEnumerator PingRegion(Region region){

        float timeIni = Time.time;

        string serverAddress = string.Format("app-{0}.exitgamescloud.com", region.ToString().ToLower());

        Ping pong;

        if (!Servers.ContainsKey(serverAddress)){
            string serverIP = PingCloudRegions.ResolveHost(serverAddress);
            Servers.Add(serverAddress, serverIP);
                    
            pong = new Ping(serverIP);
        }else{
            pong = new Ping(Servers[serverAddress].ToString());
        }


        // Gives up after about one second. An unfinished ping then reports a time of -1.
        while (!pong.isDone){
            yield return new WaitForSeconds(0.1f);
            if(Time.time - timeIni>1f){
                break;
            }
        }

        switch(region){
            case Region.EU:
                if(pong.time!=-1)
                    contadorExitosEuropa++;
            break;
            case Region.US:
                if(pong.time!=-1)
                    contadorExitosAmerica++;
            break;
            case Region.JP:
                if(pong.time!=-1)
                    contadorExitosJapon++;
            break;
            case Region.ASIA:
                if(pong.time!=-1)
                    contadorExitosAsia++;
            break;
        }
            
        if(resultados.ContainsKey(serverAddress)){
            if(pong.time>0){
                resultados[serverAddress] = pong.time+(int)resultados[serverAddress];                
            }
        }else{
            if(pong.time>0)
                resultados.Add(serverAddress, pong.time);
        }
        
        numPingsHechos++;

    }
    
    public static IEnumerator BestRegion(){
        
        comprobado = false;
        
        stringKeyTuRegionEnResultados = GameConfig.GetContinenteServidorCercano();
        yield return 0;
        
        IDictionaryEnumerator regionesRes = resultados.GetEnumerator();
        string minRegion = string.Empty;
        int minPing = 9999999;
        while (regionesRes.MoveNext()){
            if((int)regionesRes.Value<minPing){
                minPing = (int)regionesRes.Value;
                minRegion = (string)regionesRes.Key;
            }
        }

        regionElegida = minRegion;
        if(regionElegida != stringKeyTuRegionEnResultados){
            //pero el que me interesa es el tuyo
            Debug.Log("** Mejor PING QUE TU REGION DEREGISTRO "+stringKeyTuRegionEnResultados+" "+minRegion);

            // The configured region wins if the best total plus 80 is above its own total.
            // Example: best US 120 and own EU 180 gives 200 > 180, so EU is chosen.
            if(stringKeyTuRegionEnResultados != "app-.exitgamescloud.com" && resultados.Contains(stringKeyTuRegionEnResultados) && minPing+80 > (int)resultados[stringKeyTuRegionEnResultados]){
                regionElegida = stringKeyTuRegionEnResultados;
                minPing = (int)resultados[stringKeyTuRegionEnResultados];
                Debug.Log("**CAMBIAMOS LA REGION A LA NUESTRA "+stringKeyTuRegionEnResultados);
            }
        }

        Debug.Log("*** MEJOR REGION "+regionElegida+" "+minPing);
        
        minPingRegion = minPing;
        comprobado = true;
        
    }

    public static PingPhoton.Region GetRegionElegidaTrasPing(){
        
        if(regionElegida.Contains("app-eu")){
            return PingPhoton.Region.EU;
        }else if(regionElegida.Contains("app-us")){
            return PingPhoton.Region.US;
        }else if(regionElegida.Contains("app-jp")){
            return PingPhoton.Region.JP;
        }else if(regionElegida.Contains("app-asia")){
            return PingPhoton.Region.ASIA;
        }

        // Any address without a known region code, including an empty one, maps to US.
        return PingPhoton.Region.US;

    }
}
