-- Stand-in for the SQL Server procedures that SqlClass calls, in PostgreSQL's database db_lajk.

-- An item's self-pay ratio and limit by category, item code and insured type.
create table if not exists yb_xm (
    lbbz varchar(20),
    xmbh varchar(50),
    dylb varchar(20),
    zfbl numeric(5, 4),
    xe numeric(12, 2),
    primary key (lbbz, xmbh, dylb)
);

-- The item's self-pay ratio as result; '-1' with the error text when no item matches.
create or replace function ORAPGETZFBL(lbbz varchar, xmbh varchar, dylb varchar, yydj varchar, jzlx varchar,
                                       ffbz varchar, jbbm varchar, out error varchar, out result varchar)
language plpgsql as $$
begin
    select x.zfbl::varchar into result from yb_xm x
     where x.lbbz = ORAPGETZFBL.lbbz and x.xmbh = ORAPGETZFBL.xmbh and x.dylb = ORAPGETZFBL.dylb;
    if result is null then
        result := '-1';
        error := '无此项目';
    end if;
end $$;

-- The item's limit as result; '-1' with the error text when no item matches.
create or replace function OraPGetDjxe(lbbz varchar, Xmbh varchar, Dylb varchar, Yydj varchar, Jzlx varchar,
                                       out error varchar, out result varchar)
language plpgsql as $$
begin
    select x.xe::varchar into result from yb_xm x
     where x.lbbz = OraPGetDjxe.lbbz and x.xmbh = OraPGetDjxe.Xmbh and x.dylb = OraPGetDjxe.Dylb;
    if result is null then
        result := '-1';
        error := '无此项目';
    end if;
end $$;
