-- The two views that the procedure reads, as plain tables.
CREATE SCHEMA IF NOT EXISTS AFPrivado;
CREATE TABLE IF NOT EXISTS AFPrivado.vProcesosEmitidos_2 ( MesId bigint NOT NULL, MesOrd smallint );
CREATE TABLE IF NOT EXISTS AFPrivado.vG01_RESUMEN ( vwMesId bigint NOT NULL, TIPCONS varchar(20) NOT NULL, vwTotal bigint, vwEstNom varchar(100), vwEstId varchar(20) NOT NULL );
