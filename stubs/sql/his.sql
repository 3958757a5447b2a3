-- Stand-in for the Oracle server's own objects that SysFrame calls, in PostgreSQL's database his.
create extension if not exists citext;

-- Oracle's one-row table, with the current time as sysdate.
create or replace view dual as select localtimestamp(0) as sysdate;

-- dbms_application_info.set_client_info: tags the session (PostgreSQL's application_name).
create schema if not exists dbms_application_info;
create or replace function dbms_application_info.set_client_info(client_info varchar) returns void
language sql as $$ select set_config('application_name', client_info, false) $$;

-- Oracle's catalog of routine arguments; a schema other than public stands for a package, and names
-- match regardless of case, as Oracle identifiers do.
create or replace view all_arguments as
select upper(pg_get_userbyid(p.proowner))::citext as owner,
       upper(r.routine_name)::citext as object_name,
       upper(nullif(r.routine_schema, 'public'))::citext as package_name,
       upper(a.parameter_name)::citext as argument_name,
       upper(a.data_type)::citext as data_type,
       replace(a.parameter_mode, 'INOUT', 'IN/OUT')::citext as in_out,
       a.ordinal_position as position
  from information_schema.routines r
  join information_schema.parameters a on a.specific_schema = r.specific_schema and a.specific_name = r.specific_name
  join pg_proc p on r.specific_name = p.proname || '_' || p.oid
 where r.routine_schema not in ('pg_catalog', 'information_schema');

-- Self-pay ratio of an item by category, item code and insured type.
create table if not exists yb_zfbl (
    lbbz varchar(20),
    xmdm varchar(50),
    dylb varchar(20),
    zfbl numeric(5, 4) not null,
    primary key (lbbz, xmdm, dylb)
);

-- The item's self-pay ratio; -11 to -17 when the argument at that position is empty, -22 when no item matches.
create or replace function OraFGetZfbl(lbbz varchar, xmdm varchar, dylb varchar, yydj varchar,
                                       jzlx varchar, dfff varchar, jbbm varchar) returns numeric
language plpgsql as $$
declare
    args varchar[] := array[lbbz, xmdm, dylb, yydj, jzlx, dfff, jbbm];
    ratio numeric;
begin
    for i in 1 .. 7 loop
        if coalesce(args[i], '') = '' then
            return -10 - i;
        end if;
    end loop;
    select z.zfbl into ratio from yb_zfbl z
     where z.lbbz = OraFGetZfbl.lbbz and z.xmdm = OraFGetZfbl.xmdm and z.dylb = OraFGetZfbl.dylb;
    return coalesce(ratio, -22);
end $$;
